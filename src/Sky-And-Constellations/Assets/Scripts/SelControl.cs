/*
 * Merges hover and selection state from the solar system and star selection sources into one set
 * of over and sel values. Awake subscribes to the six source values. UpdateOver and UpdateSel
 * rebuild the merged triple, where a solar body wins and clears the star and constellation, then
 * raise changeOver or changeSel plus change and play a sound. LateUpdate compares the merged
 * values with the late* snapshots and raises the late events at most once per frame. Update
 * watches mouse button 0 for a double-click on empty space, and FindObject clears everything
 * before handing an object to findObjectAction.
 */
using UnityEngine;
using com.kleberswf.lib.core;

public class SelControl : MonoBehaviour{

    //input state
    public bool pointerDown = false;
    /// <summary>
    /// Screen position of the last press, used for the 4-pixel double-click test.
    /// </summary>
    public Vector2 pointerDownPosition = new Vector2();

    //last stuff
    public SolarBody lateOverBody = null;
    /// <summary>
    /// The late* fields are the merged values as of the previous LateUpdate; they are used only to
    /// detect change there.
    /// </summary>
    public StarInfo lateOverStar = null;
    public ConstellationInfo lateOverConst = null;

    public SolarBody lateSelBody = null;
    public StarInfo lateSelStar = null;
    public ConstellationInfo lateSelConst = null;

    //obj value and action. this is to allow changing sel/over info (i.e. solar system bodies) even if it is not part of the selection system
    //findObjectAction should be set by classes that manage external info and want to give that info control of the selection (to highlight it)
    public class ObjectValue {

        public event System.Action change;
        public float time = 0;

        private object _v;
        /// <summary>
        /// Returns early when the new value is == the current one, which for object means the same
        /// reference; otherwise it records Time.time and raises change.
        /// </summary>
        public object v {
            get {
                return _v;
            }
            set {
                if (_v == value)
                    return;
                time = Time.time;
                _v = value;

                if (change != null)
                    change();
            }
        }


    }
    public ObjectValue obj = new ObjectValue();
    public delegate void ObjectAction(object obj);
    /// <summary>
    /// Called by FindObject after the selection is cleared.
    /// </summary>
    public ObjectAction findObjectAction;










    //stuff
    public SolarBodyValue selBody = new SolarBodyValue();
    /// <summary>
    /// Merged values; UpdateSel and UpdateOver write them from the orig* sources.
    /// </summary>
    public StarValue selStar = new StarValue();
    public ConstValue selConst = new ConstValue();

    public SolarBodyValue overBody = new SolarBodyValue();
    public StarValue overStar = new StarValue();
    public ConstValue overConst = new ConstValue();

    /// <summary>
    /// change fires after either changeSel or changeOver.
    /// </summary>
    public event System.Action change;
    public event System.Action changeSel;
    public event System.Action changeOver;


    /// <summary>
    /// The orig* properties read the source values through Control.A on each access.
    /// </summary>
    private SolarBodyValue origOverBody { get { return Control.A.solarSystem.Selection.bodyOver; } }
    private StarValue origOverStar { get { return Control.A.stars.selection.starOver; } }
    private ConstValue origOverConst { get { return Control.A.stars.selection.constOver; } }

    public SolarBodyValue origSelBody { get { return Control.A.solarSystem.Selection.bodySel; } }
    public StarValue origSelStar { get { return Control.A.stars.selection.starSel; } }
    public ConstValue origSelConst { get { return Control.A.stars.selection.constSel; } }

    /// <summary>
    /// Starting at -1 means the first press is more than 0.3 s after it, so it can never count as a
    /// double-click.
    /// </summary>
    public float pointerDownTime = -1;
    public event System.Action onEmptyDoubleClick;









    /// <summary>
    /// Control.A and its selection objects must exist by Awake, since the orig* getters dereference
    /// them here.
    /// </summary>
    void Awake() {

        //just some connections we have to do as we proxy through selection
        origOverBody.change += UpdateOver;
        origOverStar.change += UpdateOver;
        origOverConst.change += UpdateOver;

        origSelBody.change += UpdateSel;
        origSelStar.change += UpdateSel;
        origSelConst.change += UpdateSel;
    }




    void Update() {

        //pointer down
        bool down = Input.GetMouseButton(0);
        var pos = (Vector2)Input.mousePosition;
        bool doubleclick = false;
        // Only the press edge is handled; release just updates pointerDown.
        if (pointerDown != down) {
            pointerDown = down;
            if (pointerDown) {
                float time = Time.time;
                //to count as a doubleclick, it has to be withing 0.3s of last one and less than 4px away
                if (time - pointerDownTime < 0.3f && Vector3.Distance(pos, pointerDownPosition) < 4)
                    doubleclick = true;
                // The time and position are stored on every press, so a third quick click pairs
                // with the second.
                pointerDownTime = time;

                pointerDownPosition = pos;
            }
        }


        // Fires only when nothing is hovered and no UI element is under the pointer.
        if (onEmptyDoubleClick != null)
            if (doubleclick && overBody.v == null && overStar.v == null && overConst.v == null && Control.A.camera.ScreenRaycastUI(pos).Count == 0)
                onEmptyDoubleClick();



    }











    /// <summary>
    /// Clears the source values; their change events reach UpdateOver and UpdateSel, which update
    /// the merged values.
    /// </summary>
    public void ClearOverAndSel() {
        Control.A.solarSystem.Selection.bodySel.v = null;
        Control.A.solarSystem.Selection.bodyOver.v = null;
        Control.A.stars.selection.starSel.v = null;
        Control.A.stars.selection.starOver.v = null;
        Control.A.stars.selection.constSel.v = null;
        Control.A.stars.selection.constOver.v = null;
    }


    /// <summary>
    /// The starting values are always overwritten by one of the branches below.
    /// </summary>
    void UpdateOver() {
        SolarBody newOverBody = overBody.v;
        StarInfo newOverStar = overStar.v;
        ConstellationInfo newOverConst = overConst.v;
        // A hovered solar body takes precedence and hides any hovered star or constellation.
        if (origOverBody.v != null) {
            newOverBody = origOverBody.v;
            newOverStar = null;
            newOverConst = null;
        } else {
            newOverBody = origOverBody.v;
            newOverStar = origOverStar.v;
            newOverConst = origOverConst.v;
        }
        // Each source fires on its own, so clearing several in a row can run this several times;
        // unchanged results raise no events or sound.
        if (newOverBody == overBody.v && newOverStar == overStar.v && newOverConst == overConst.v)
            return;
        overBody.v = newOverBody;
        overStar.v = newOverStar;
        overConst.v = newOverConst;

        if (changeOver != null)
            changeOver();

        if (change != null)
            change();

        // The hover sound plays only when something becomes hovered, not when hover is cleared.
        if (overBody.v != null || overStar.v != null || overConst.v != null)
            Singleton<AudioManager>.Instance.sfx.Play(AudioSFX.SoundType.ButtonOver, AudioSFX.SoundPriorityButtonOver, this);
    }

    void UpdateSel() {
        SolarBody newSelBody = selBody.v;
        StarInfo newSelStar = selStar.v;
        ConstellationInfo newSelConst = selConst.v;
        if (origSelBody.v != null) {
            newSelBody = origSelBody.v;
            newSelStar = null;
            newSelConst = null;
        } else {
            newSelBody = origSelBody.v;
            newSelStar = origSelStar.v;
            newSelConst = origSelConst.v;
        }
        if (newSelBody == selBody.v && newSelStar == selStar.v && newSelConst == selConst.v)
            return;
        selBody.v = newSelBody;
        selStar.v = newSelStar;
        selConst.v = newSelConst;

        if (changeSel != null)
            changeSel();

        if (change != null)
            change();

        // Same precedence and event order as UpdateOver, with the click sound.
        if (selBody.v != null || selStar.v != null || selConst.v != null)
            Singleton<AudioManager>.Instance.sfx.Play(AudioSFX.SoundType.ButtonClick, AudioSFX.SoundPriorityButtonClick, this);

    }




    //should be used by control classes that manage external info
    public void FindObject(object obj) {
        // Clearing first means findObjectAction starts from an empty hover and selection state.
        ClearOverAndSel();

        if (findObjectAction != null)
            findObjectAction(obj);
    }











    public event System.Action lateChange;
    public event System.Action lateChangeSel;
    public event System.Action lateChangeOver;
    /// <summary>
    /// Runs after every Update, so several changes in one frame collapse into one late event of
    /// each kind.
    /// </summary>
    void LateUpdate() {

        bool ch = false;

        if (lateOverBody != overBody.v || lateOverStar != overStar.v || lateOverConst != overConst.v) {
            lateOverBody = overBody.v;
            lateOverStar = overStar.v;
            lateOverConst = overConst.v;
            if (lateChangeOver != null)
                lateChangeOver();
            ch = true;
        }

        if (lateSelBody != selBody.v || lateSelStar != selStar.v || lateSelConst != selConst.v) {
            lateSelBody = selBody.v;
            lateSelStar = selStar.v;
            lateSelConst = selConst.v;
            if (lateChangeSel != null)
                lateChangeSel();
            ch = true;
        }

        // lateChange fires once even when both hover and selection changed.
        if (ch && lateChange != null)
            lateChange();

    }
}


/// <summary>
/// Holds one SolarBody with a change event; Time.time is stored in time on each real change, and
/// assigning the same value does nothing.
/// </summary>
public class SolarBodyValue {

    public event System.Action change;
    public float time = 0;

    private SolarBody _v;
    public SolarBody v {
        get {
            return _v;
        }
        set {
            if (_v == value)
                return;
            time = Time.time;
            _v = value;

            if (change != null)
                change();
        }
    }
}

/// <summary>
/// Same change-notifying holder as SolarBodyValue, for StarInfo.
/// </summary>
public class StarValue {

    public event System.Action change;
    public float time = 0;

    private StarInfo _v;
    public StarInfo v {
        get {
            return _v;
        }
        set {
            if (_v == value)
                return;
            time = Time.time;
            _v = value;

            if (change != null)
                change();
        }
    }



}


/// <summary>
/// Same change-notifying holder as SolarBodyValue, for ConstellationInfo.
/// </summary>
public class ConstValue {

    public event System.Action change;
    public float time = 0;

    private ConstellationInfo _v;
    public ConstellationInfo v {
        get {
            return _v;
        }
        set {
            if (_v == value)
                return;
            time = Time.time;
            _v = value;

            if (change != null)
                change();
        }
    }

}
