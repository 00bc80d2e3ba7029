using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DrariFen
{
    //Element which contains children, but not as element - for example convex hull building shapes
    public class ElementGroup : Element
    {      
        /// <summary>
        /// Key -1 means that no key of this group is selected. selKey is recomputed on every
        /// AttachToView. selKeyLast keeps the last key that was found, and survives frames where
        /// nothing is selected.
        /// </summary>
        protected int selKey = -1;
        protected int selKeyLast = -1;

        /// <summary>
        /// Holds children parked per key while that key has no key child. GetOrCreateKeyChild moves
        /// them into the key child and leaves an empty list here; RemoveKeyChild moves them back.
        /// </summary>
        [NonSerialized]
        public Dictionary<int, List<Element>> childsOfKey = new Dictionary<int, List<Element>>();
        //contains index for created childs. created by virtualChilds
        [NonSerialized]
        public Dictionary<int, Element> keyChilds = new Dictionary<int, Element>();
        //contains id of elementGroup for created childs
        [NonSerialized]
        public List<int> keysWithCreatedKeyChilds = new List<int>();
        //key: index of childs, values: list of callers of virtual childs
        [NonSerialized]
        public Dictionary<int, List<object>> keyChildsCallers = new Dictionary<int, List<object>>();
        //get the topmost element in hierarchy
        public override ElementGroup elementGroup{ get{ return this;} }

        /// <summary>
        /// If the key has a created key child, that child owns the element directly. Otherwise the
        /// element waits in childsOfKey with parent target (this, key). Adding an element that is
        /// already present does nothing.
        /// </summary>
        public void AddChildToKey(int key, Element element){
            Element createdKeyChild = GetCreatedKeyChild(key);
			
            //if key group has virtual childs
            if(createdKeyChild != null){
				//set that element parent to the created group child
                element.parentTarget.SetElement(createdKeyChild);
 
                //add it to the childs of groupChild
				if(!createdKeyChild.childs.Contains(element)){
				    createdKeyChild.childs.Add(element);
				}
            }
            else{
				//set that element parent to the group with key
                element.parentTarget.SetElement(this, key);

                //add it to the list of childsOfKey
                List<Element> childsOfSpecifiedKey;

                //add new key with list if key is not added yet
                if(!childsOfKey.ContainsKey(key)){
                    childsOfSpecifiedKey = new List<Element>(){ element };
                    childsOfKey.Add(key, childsOfSpecifiedKey);
                }
                //add it to the childsOfKey
                else{
                    childsOfSpecifiedKey = childsOfKey[key];
                    if(!childsOfSpecifiedKey.Contains(element)){
                        childsOfSpecifiedKey.Add(element);
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors AddChildToKey. Nothing happens when the key has neither a key child nor a list
        /// in childsOfKey.
        /// </summary>
        public void RemoveChildFromKey(int key, Element element){
            Element createdKeyChild = GetCreatedKeyChild(key);
			
            //if key group has virtual childs
            if(createdKeyChild != null){
				//remove it from the childs of groupChild
			    if(createdKeyChild.childs.Contains(element))
			    {   
					createdKeyChild.childs.Remove(element);
	                element.parentTarget.ClearElement();		
  
			    }					
            }
            else{
    
                //remove it from the list of childsOfKey
                    if(childsOfKey.ContainsKey(key))
					{
					    List<Element> childsOfSpecifiedKey = childsOfKey[key];
						
						if(childsOfSpecifiedKey.Contains(element)){
                            childsOfSpecifiedKey.Remove(element);
                        }
                        element.parentTarget.ClearElement();
                    }
            }
        }

        /// <summary>
        /// Matches by id, not by reference. Returns -1 when the element is not a created key child,
        /// so -1 is ambiguous if it is ever used as a real key.
        /// </summary>
        public int GetKeyOfKeyChild(Element child)
        {
        	foreach(int key in keyChilds.Keys){
        		if(keyChilds[key].id == child.id){
        			return key;
        		}
        	}
        	
        	return -1;
        }


        /// <summary>
        /// Returns the same element for a key until RemoveKeyChild is called. Every call registers
        /// the caller, whether the child is new or cached. Outside play mode it returns null.
        /// </summary>
        public virtual Element GetOrCreateKeyChild(int key, View view = null, object caller = null)
        {
            //virtual childs are only defined in play mode
            if(!Application.isPlaying){
                Debug.LogError("cannot create key child if not in play mode");
                return null;
            }
			
			if(keyChilds.ContainsKey(key))
			{   
	            AddKeyChildCaller(key, caller);

			    return keyChilds[key];
			}

            //create groaup child
            Element groupChild = CreateKeyChildElement(key, view);			
			//check if create group child is non existing
			if (groupChild == null)
			{
   			    Debug.LogError("key child is null after creating - missing override?");
			}			
            // keyChilds and keysWithCreatedKeyChilds stay in step: both gain the key here and lose
            // it in RemoveKeyChild. The ContainsKey check above keeps the list free of duplicates.
            keyChilds.Add(key, groupChild);
            //add to list of created keys (such keys will receive an messages)
            keysWithCreatedKeyChilds.Add(key);
            AddKeyChildCaller(key, caller);
			
			//virtual childs of virtual childs
			if(childsOfKey.ContainsKey(key)){
					
				// Parked children are moved before BeforeAttachToViewIncludingChilds, so that hook
				// already sees them as children of the key child.
				foreach(Element keyChild in childsOfKey[key]){
					keyChild.parentTarget.SetElement(groupChild);
					groupChild.childs.Add(keyChild);
				}
				//remove childs of key from the normal childs
				childsOfKey[key].Clear();
			}

            //lets give the group chance to set child scenes before child element attaches in to view hierarchy
            groupChild.BeforeAttachToViewIncludingChilds(view);
            return groupChild;
        }

        /// <summary>
        /// Null callers are ignored, and a caller is stored only once per key.
        /// </summary>
        protected void AddKeyChildCaller(int key, object caller)
        {
            //add caller if not null
            if(caller != null){
                                              
                //if child does not have callers yet
                if(!keyChildsCallers.ContainsKey(key)){
                    keyChildsCallers.Add(key, new List<object>{ caller });
                }
                else{
                    if(!keyChildsCallers[key].Contains(caller)){
                        keyChildsCallers[key].Add(caller);
                    }
                }
            }
        }

        /// <summary>
        /// A key whose callers were all removed counts as having none, because RemoveKeyChildCaller
        /// empties lists but keeps their keys.
        /// </summary>
        protected bool HasKeyChildCaller(int key)
        {
            return keyChildsCallers.ContainsKey(key) && keyChildsCallers[key].Count > 0;
        }

        /// <summary>
        /// Removes the caller from every key. Only the lists change, so the dictionary can still be
        /// enumerated while this runs.
        /// </summary>
        public void RemoveKeyChildCaller(object caller)
        {
            foreach(KeyValuePair<int, List<object>> kvp in keyChildsCallers){
                if(kvp.Value.Contains(caller)){
                    kvp.Value.Remove(caller);
                }
            }
        }

        /// <summary>
        /// Undoes GetOrCreateKeyChild. First the key child leaves the view. Its children then
        /// return to childsOfKey with parent (this, key). Finally it is dropped from both key
        /// collections and from view.elementsAll. view is dereferenced, so it must not be null when
        /// the key exists. A key without a key child is left alone.
        /// </summary>
        public virtual void RemoveKeyChild(int key, View view)
        { 
            //if child of key exists
            if(keyChilds.ContainsKey(key))
			{   			
				Element child = keyChilds[key];

			    child.RemoveFromViewHierarchy();

                //in the virtual group child are the childs, set them to me
                if(child.childs.Count > 0){
					
                    //is there a list of childsOfKey, if not create one
                    if(!childsOfKey.ContainsKey(key)){
                        childsOfKey.Add(key, new List<Element>());
                    }
                    List<Element> childsOfKeyList = childsOfKey[key];

                    foreach(Element childsChild in child.childs){
                        childsChild.parentTarget.SetElement(this, key);
                        childsOfKeyList.Add(childsChild);
					}
				}
                //remove childs from virtual childs container
				child.childs.Clear();
			    keyChilds.Remove(key);								
													  
                keysWithCreatedKeyChilds.Remove(key);

                //clear parent of the removed key child
                child.ClearParent();
				
				view.elementsAll.RemoveElement(child);

			}
        }

        //go up in hierarchy tree - is group with key parent of target
        protected bool IsGroupKeyInTargetHierarchy(int key, Target target){
            // True when the upward walk meets the group target (this, key). Also true when it
            // meets an element whose parent is this element and which is the key child of key.
            while(target != null && !target.IsEmpty()){
                if(target.GetTypeValue() == Target.Type.Group && target.GetElementGroup() == this && target.GetElementGroupKey() == key){
                    return true;
                }
                else if(target.GetTypeValue() == Target.Type.Element){
                    Target parent = target.GetParent();
                    if(parent.GetTypeValue() == Target.Type.Element && parent.GetElement() == this && GetKeyOfKeyChild(target.GetElement()) == key){
                            return true;
                    }
                    target = parent;

                }
                else{
                    target = target.GetParent();
                }
            }

            return false;
        }

        /// <summary>
        /// Null when the key has no created key child.
        /// </summary>
        public Element GetCreatedKeyChild(int key){
            if(keyChilds.ContainsKey(key)){
                return keyChilds[key];
            }
            return null;
        }

        //it is good  to use one level of poly element hierarchy so that everything is compiled into one poly in finding algorithm
        protected virtual Element CreateKeyChildElement(int key, View view = null){
            return null;
        }

        public override void GetDeepChilds(ref List<Element> list)
        {
            base.GetDeepChilds(ref list);
            foreach(int key in childsOfKey.Keys){
                // Parked children are listed only when their key child is not among the normal
                // childs. Otherwise base.GetDeepChilds already walks that key child's children.
                if(!keyChilds.ContainsKey(key) || !childs.Contains(keyChilds[key])){
                    foreach(Element childsOfKeyChild in childsOfKey[key]){
                        list.Add(childsOfKeyChild);
                        childsOfKeyChild.GetDeepChilds(ref list);
                    }
                }
            }
        }
		
		public virtual string GetKeyChildID(int key){
		    // For id "g" and key 3 the result is "gID_3".
		    return id+"ID_"+key;
		}

        public virtual string GetKeyChildName(int key){
            return "";
        }

        /// <summary>
        /// Without a created key child both outputs are zero. Overrides may supply positions for
        /// keys that have no key child.
        /// </summary>
        public virtual void GetKeyChildPosition(int key, out Vector3 vector, out int space)
        {
            Element child = GetCreatedKeyChild(key);
            if(child != null){
                vector = child.position.vector;
                space = child.position.space;
            }
            //if child does not  exist, return zero
            else{
                vector = Vector3.zero;
                space = 0;
            }
        }

        public void GetKeyChildPosition(int key, ref MSpace position){
            Vector3 vector;
            int space;
            GetKeyChildPosition(key, out vector, out space);
            position.vector = vector;
            position.space = space;
        }

        /// <summary>
        /// The key child is updated for jd before its rotation is read. With no key child the
        /// rotation is identity.
        /// </summary>
        public virtual Quaternion GetKeyChildRotation(int key, double jd=Double.NaN)
        {
            Element child = GetCreatedKeyChild(key);
            //if child exists, create position			
            if(child != null){
                child.UpdatePositionRotationAndRadius(jd);
                return child.rotation;
            }
            //if child does not  exist, return zero
            else{
                return Quaternion.identity;
            }
        }

        /// <summary>
        /// Radius is zero and space is 0 when the key has no key child.
        /// </summary>
        public virtual void GetKeyChildRadius(int key, out float radius, out int space)
        {
            radius = 0f;
            space = 0;

            if(keyChilds.ContainsKey(key)){
                radius = keyChilds[key].radius.size;
                space = keyChilds[key].radius.space;
            }
        }

        public void GetKeyChildRadius(int key, ref MDist radius){
            float size;
            int space;
            GetKeyChildRadius(key, out size, out space);
            radius.size = size;
            radius.space = space;
        }

        public virtual void GetKeyChildViewDistanceMax(int key, ref MDist viewDistanceMax)
        {
            float radius;
            int space;
            GetKeyChildRadius(key, out radius, out space);
            CalculateViewDistanceMax(radius, space, ref viewDistanceMax);
        }

        /// <summary>
        /// Returns the group's own transform position for every key.
        /// </summary>
        public virtual Vector3 GetKeyChildTransformPosition(int key)
        {
            return _transformPosition;
        }
		
		public override void AttachToView(ref List<Element> __elements, ref List<Element> __lightSources, View __view, Target __from, MSpace __fromViewPosition, Quaternion __fromViewRotation, 
            MSpace __fromPosition, Quaternion __addRotation, bool __attachAllowed, Action<View> __callOnViewPositionAndRotationReady = null)
		{
			//find if pointer event selected me as actAsElement
			Target selectedTarget = __view.pointerEvents.GetElementSel();
			// Selection is resolved before base.AttachToView, so selKey is current during this
			// attach. An empty selection keeps selKeyLast; selecting anything outside this group's
			// keys resets it to -1.
			selKey = GetKeyOfKeyChildFromHierarchy(selectedTarget);
			//contains last selected key in target of this group
			if(selKey != -1){
				//last not empty selected key
				selKeyLast = selKey;
			}
			else if(!selectedTarget.IsEmpty() || selKeyLast == -1){
				//selected target is empty or target of another element -> reset last selected key
				selKeyLast = -1;
			}
				
				
			base.AttachToView(ref __elements, ref __lightSources, __view, __from, __fromViewPosition, __fromViewRotation, 
				__fromPosition, __addRotation, __attachAllowed, __callOnViewPositionAndRotationReady);
		}
		
		//go up in hierarchy tree - is group parent of target
        private int GetKeyOfKeyChildFromHierarchy(Target target){
            // Walks up through element parents and stops at the first group target. It returns
            // that target's key only if the target belongs to this group, otherwise -1. An element
            // whose keyElementGroup is this group ends the walk with its keyElementKey.
            if(target != null && !target.IsEmpty()){
				switch(target.GetTypeValue() ){
				    case Target.Type.Element:
					{
					    Element messageTargetElement = target.GetElement();
					
					    //if element as created group child is parent of group childs
						if(messageTargetElement.keyElementGroup == this){
						    return messageTargetElement.keyElementKey;
						}
						//if element is not created key group child, continue finding into it's parent
						return GetKeyOfKeyChildFromHierarchy(messageTargetElement.parentTarget);
						}
					case Target.Type.Group:
					{  
					    if(target.GetElementGroup() == this){
						    return target.GetElementGroupKey();
					    }
						break;
					}
				}
			}
			return -1;
		}		
		
		//group attach - extends normal attach with key_childs
		public void AttachToView(ref List < Element > __elements,ref List < Element > __lightSources,View __view, int __actAsKey)
		{
		    //create group child if does not exist, and get it
		    Element groupChild = GetOrCreateKeyChild(__actAsKey, __view);
		    // The view is focused on the key child, not the group. The key child then attaches
		    // with no from target and identity rotations.
		    __view.target.focus.CopyFrom(groupChild.selfTarget);

			//continue normal attach to view
			groupChild.AttachToView(ref __elements, ref __lightSources, __view, null, null, Quaternion.identity,
			    null, Quaternion.identity, true);			
		}
		
		//group attach - extends normal attach with key_childs
		public void AttachToView(ref List < Element > __elements,ref List < Element > __lightSources,View __view, Target __from,
		    MSpace __fromViewPosition, Quaternion __fromViewRotation, MSpace __fromPosition, Quaternion __addRotation, 
		    int __actAsKey, bool __attachAllowed)
		{
		    //create group child if does not exist, and get it
		    Element groupChild = GetOrCreateKeyChild(__actAsKey, __view);
		    
			//continue normal attach to view
			groupChild.AttachToView(ref __elements, ref __lightSources, __view, __from, __fromViewPosition, __fromViewRotation, 
			    __fromPosition, __addRotation, __attachAllowed);			
	
		}

        /// <summary>
        /// Search order: this element, the normal childs, the parked keys, __target as a key of
        /// this group, then the parent. __from is skipped at each level, so the search never walks
        /// back into its caller.
        /// </summary>
        public override bool FindRelativePositionAndRotationOfElement(Target __target, ref MSpace __position, ref Quaternion __rotation, 
            Target __from = null, double __jd = Double.NaN)
        {
            Target target = null;

            //if target is null or empty, target can not be found
            if(__target == null || __target.IsEmpty()){
                return false;
            }

            //is in my child hierarchy?
            if(__target == selfTarget)
            {
                target = selfTarget;
                __position.Clear();
                __rotation = _rotation;
            }
            //is in hierarchy of normal childs
            if(target == null && childs != null){
                foreach(Element child in childs){
                    if(child != null){
                        if(__from == null || __from != child.selfTarget){
                            if(child.FindRelativePositionAndRotationOfElement(__target, ref __position, ref __rotation, selfTarget, __jd))
                            {
                                target = child.selfTarget;
                                break;
                            }
                        }
                    }
                }
            }
            //is in hierarchy of group childs, but they are not rendered, because they are created by this group (they are not realy group childs)
            if(target == null){

                int fromKeyChild = -1;
                // When called from the keyed overload, __from is (this, key). That key is skipped
                // below, so the two overloads do not recurse into each other.
                if(__from != null && __from.GetTypeValue() == Target.Type.Group && __from.GetElementGroup() == this){
                    fromKeyChild = __from.GetElementGroupKey();
                }

                foreach(int key in childsOfKey.Keys){
                    //only if the childsOfKey are not virtualChild (is not in the childs list)
                    if(!keyChilds.ContainsKey(key) || !childs.Contains(keyChilds[key])){ 
                        //only if the key child is not current from child (prevent while loop)
                        if(key != fromKeyChild){  
                            if(FindRelativePositionAndRotationOfElement(__target, ref __position, ref __rotation, 
                                key, selfTarget, __jd))
                            {   
                                target = new Target(this, key);
                                break;
                            }
                        }
                    }
                }
            }

            //is end target virtual child of this
			if(target == null && __target.GetTypeValue() == Target.Type.Group && __target.GetElementGroup() == this){
				int key = __target.GetElementGroupKey();
                // The keyed overload receives selfTarget as __from, so it does not search back
                // into this group.
                if(FindRelativePositionAndRotationOfElement(__target, ref __position, ref __rotation, key, selfTarget, __jd))
                {   
                    target = new Target(this, key);
                }
            }



            //if nothing found and me has parent, and it is not the from, find position of parent
            if(target == null && __from != parentTarget){

				if(parentTarget != null){
				    switch(parentTarget.GetTypeValue()){
				        case Target.Type.Element:
				        {          
                            if(parentTarget.GetElement().FindRelativePositionAndRotationOfElement(__target, ref __position, ref __rotation, selfTarget, __jd))
                            {
                                target = parentTarget;
                            }

				         }
                         break;
                         
                         case  Target.Type.Group:
                         {
                            if(parentTarget.GetElementGroup().FindRelativePositionAndRotationOfElement(__target, 
                                ref __position, ref __rotation, parentTarget.GetElementGroupKey(), selfTarget, __jd))
                            {   
                                target = parentTarget;
                            }
                         }
                         break;
					    }
				    }
            }

            //if message has not been found, return false
            if(target == null){
                return false;
            }

            //add position of parent to found position
            if(target == parentTarget){
                // When the result was found via the parent, this element's own position is added
                // here. It is subtracted again below when __from is the parent.
                __position.AddVector(_position);
            }
            //add keyChildPosition to found position - view does not have to do it
            //if I calculate position myself
            else if(target != selfTarget){

                // Results from children that include parent rotation, and from keys of this group,
                // are rotated by this group's rotation. The reverse rotation is applied below when
                // __from is such a node.
                if((target.GetTypeValue() == Target.Type.Element && target.GetElement().includeParentRotation)|| target.GetTypeValue() == Target.Type.Group){
                    __position.vector = _rotation * __position.vector;
                    __rotation = _rotation * __rotation;
                }


            }


           //calculate position if fromTarget is set

            if(__from != null){
				if(__from == parentTarget){
                    //subtract of child keyChild from position
                    __position.SubVector(_position);

                }
                else{

                    if((__from.GetTypeValue() == Target.Type.Element && __from.GetElement().includeParentRotation) || __from.GetTypeValue() == Target.Type.Group){
                        Quaternion __reverseRotation = Quaternion.Inverse(_rotation);
                        __position.vector = __reverseRotation * __position.vector;
                        __rotation = __reverseRotation * __rotation;
                    }
                }
            }
            return true;
        }
		
		//same as previous function only it will return position related to key child instead of group of childs
		public bool FindRelativePositionAndRotationOfElement(Target __target, ref MSpace __position, ref Quaternion __rotation, 
            int __actAsKey, Target __from = null, double __jd = Double.NaN)
		{
            // A created key child handles the search itself. The rest treats (this, key) as a node
            // positioned by GetKeyChildPosition and rotated by GetKeyChildRotation.
            Element groupChild = GetCreatedKeyChild(__actAsKey);
            if(groupChild != null)
            {
                return groupChild.FindRelativePositionAndRotationOfElement(__target, ref __position, ref __rotation, __from, __jd);
            }

            Target target = null;

			Target targetKeyChild = new Target(this, __actAsKey);

            //is end target equal to key child target (count in hierarchy of virtuall group childsOf key)
			if(__target.EqualsCountingWithCreatedGroupChild(targetKeyChild))
			{
				// The key node is the origin of its own frame, so position is zero and rotation is
				// the key's rotation.
				target = targetKeyChild;
				
                __position.Clear();
				Quaternion keyRotation = GetKeyChildRotation(__actAsKey, __jd);
				__rotation = keyRotation;
			}
			//is end target in hierarchy of key childsOfKey
			if(target == null && childsOfKey.ContainsKey(__actAsKey)){
				foreach(Element child in childsOfKey[__actAsKey]){
					if(child.selfTarget != __from){
						if(child.FindRelativePositionAndRotationOfElement(__target, ref __position, ref __rotation, targetKeyChild, __jd))
						{
						    target = child.selfTarget;
							break;
						}
					}
				}
			}
			

						
			//is in hierarchy of masterElem, but they are not rendered
			if(target== null){
				if( __from == null || __from != selfTarget){
                    // Passing targetKeyChild as __from makes the group search skip this key, which
                    // prevents a loop back into this method.
                    if(FindRelativePositionAndRotationOfElement(__target, ref __position, ref __rotation, 
                        targetKeyChild, __jd))
                    {
						target = selfTarget;
					}
				}
			}

            if(target == null){
                return false;
            }
            //add position of key child
            else if(target == selfTarget){
                //get position of me as a key child in a virtual group child
                Vector3 keyChildVector;
                int keyChildSpace;
                GetKeyChildPosition(__actAsKey, out keyChildVector, out keyChildSpace);
                // Reaching the group means the key's offset is added here. The matching
                // subtraction happens below when __from is the group.
                __position.AddVector(keyChildVector, keyChildSpace);
            }
            //add group child position only to inclusive shapes or another group childs
                //add keyChildPosition to found position - view does not have to do it
            //if I calculate position myself
            else if(target != targetKeyChild){
                if(target.GetTypeValue() != Target.Type.Element){
                    Debug.LogError("while finding relative position and rotation of element from group child target, if __to is not parent elementGroup of the groupChild, __to must always be target of type element");
                }

                if(target.GetElement().includeParentRotation){
                    Quaternion keyRotation = GetKeyChildRotation(__actAsKey, __jd);
                    __position.vector = keyRotation * __position.vector;
                    __rotation = keyRotation * __rotation;

                }
            }

           //calculate from position
           if(__from != null){

               //remove group child position to be relative on looking group child
               if(__from == selfTarget)
               {
                   //get position of me as a key child in a virtual group child
                   Vector3 keyChildVector;
                   int keyChildSpace;
                   GetKeyChildPosition(__actAsKey, out keyChildVector, out keyChildSpace);
                   __position.SubVector(keyChildVector, keyChildSpace);
               
               }
               else if(target != null){
                   if(__from.GetTypeValue() != Target.Type.Element || __from.GetElement().includeParentRotation){
                       Quaternion keyRotation = GetKeyChildRotation(__actAsKey, __jd);
                       Quaternion __reverseRotation = Quaternion.Inverse(keyRotation);
                       
                       __position.vector = __reverseRotation * __position.vector;
                       __rotation = __reverseRotation * __rotation;
                   }
               }
            }
            return true;
		}

    }
}
