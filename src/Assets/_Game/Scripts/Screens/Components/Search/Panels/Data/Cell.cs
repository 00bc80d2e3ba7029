/*
 * A node of the search panel tree. Each cell holds a category type or an element target and links
 * to a parent Panel and an optional child Panel. Actions, deselection, lookups and topic requests
 * travel along those links. FinalizeHierarchy must run after building, so that each child panel's
 * parent points back to its cell.
 */
using DrariFen;

namespace DrariFen.SSS3.UI.Screens.Components.Search.Panels.Data {
	public class Cell {
		public enum Type {
			None,
			ElementTarget,
			SolarSystem,
			Planets,
			Planet,
			Moons,
			Dwarfs,
			Comets,
			Constellations,
			MajorStars,
			MessierObjects,
			Spacecrafts,
			SpacecraftsEarthOrbit,
			SpacecraftsDeepSpace
		}
		public bool interactive;
		public Panel parent;
		public Panel child;
		public bool selected;
		public Type type;
		public Element.TargetIncludingConstellation elementTarget = new Element.TargetIncludingConstellation();
		Root root;
		public Cell() {

		}
		public Cell(bool _interactive) {
			interactive = _interactive;
		}
		public Cell(bool _interactive, Type _type) {
			interactive = _interactive;
			type = _type;
			elementTarget.ClearElement();
		}
		/// <summary>
		/// Each element constructor may turn the copied target into its group form, so the stored
		/// target can differ from the one passed in.
		/// </summary>
		public Cell(bool _interactive, Element.TargetIncludingConstellation _elementTarget) {
			interactive = _interactive;
			type = Type.ElementTarget;
			elementTarget.CopyFrom(_elementTarget);
			elementTarget.ConvertElementToElementGroupIfPossible();	// if we get element, find best match out of stars/moons to assign
		}
		public Cell(bool _interactive, Element.Target _elementTarget) {
			interactive = _interactive;
			type = Type.ElementTarget;
			elementTarget.CopyFrom(_elementTarget);
			elementTarget.ConvertElementToElementGroupIfPossible();	// if we get element, find best match out of stars/moons to assign
		}
		public Cell(bool _interactive, Element _element) {
			interactive = _interactive;
			type = Type.ElementTarget;
			elementTarget.CopyFrom(_element.selfTarget);
			elementTarget.ConvertElementToElementGroupIfPossible();	// if we get element, find best match out of stars/moons to assign
		}
		/// <summary>
		/// Actions from this cell and from cells below it both go to the parent panel, together
		/// with the cell that started them.
		/// </summary>
		public void TriggerAction() {
			parent.PopAction(this);
		}
		public void PopAction(Cell cell) {
			parent.PopAction(cell);
		}
		public void FinalizeHierarchy() {
			if (child != null) {
				child.parent = this;
				child.FinalizeHierarchy();
			}
		}
		public void CloseAndDeselectAll() {
			selected = false;
			if (child != null) {
				child.CloseAndDeselectAll();
			}
		}
		public override string ToString() {
			string str = type.ToString();
			if (type == Type.ElementTarget) {
				str += "|" + elementTarget;
			}
			return "(" + str + ")";
		}
		/// <summary>
		/// Depth-first. This cell matches when both type and target agree; otherwise the search
		/// continues into the child panel, and returns null when nothing matches.
		/// </summary>
		public Cell FindCell(Type _type, Element.TargetIncludingConstellation _elementTarget) {
			Cell cell = null;
			if (type == _type && elementTarget.EqualsCountingWithCreatedGroupChild(_elementTarget)) {
				cell = this;
			}
			if (cell == null && child != null) {
				cell = child.FindCell(_type, _elementTarget);
			}
			return cell;
		}
		public bool ContainsAnyElementTarget() {
			if (type == Type.ElementTarget) {
				return true;
			}
			return child != null && child.ContainsAnyElementTarget();
		}
		/// <summary>
		/// Returns null for a cell without a parent; otherwise the lookup is delegated upward
		/// through the parent panel.
		/// </summary>
		public Root FindRoot() {
			if (parent == null) {
				return null;
			}
			return parent.FindRoot();
		}
		public string GetLocalizedTopic() {
			// The root is looked up once and cached for later calls.
			if (root == null) {
				root = FindRoot();
			}
			if (root == null) {
				UnityEngine.Debug.LogError("root not found");
			}
			return root.GetLocalizedCellTopic(this);
		}
	}
}
