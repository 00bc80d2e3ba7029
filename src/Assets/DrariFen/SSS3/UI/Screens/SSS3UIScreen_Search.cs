/*
 * Search screen whose only added behaviour is its GetSubScreenID. It returns Input while the
 * search field has focus, and otherwise a path built from the search panels' parent cells. Init
 * only defers to the base screen.
 */
using DrariFen.SSS3.UI.Screens.Components.Search.Input;
using DrariFen.SSS3.UI.Screens.Components.Search.Panels;
using DrariFen.SSS3.UI.Screens.Components.Search.Panels.Data;
using Panel = DrariFen.SSS3.UI.Screens.Components.Search.Panels.Panel;
using Cell = DrariFen.SSS3.UI.Screens.Components.Search.Panels.Data.Cell;

namespace DrariFen.SSS3.UI.Screens
{
    public class SSS3UIScreen_Search : SSS3UIScreen
    {
        public Components.Search.Panels.Control searchPanels;
        public Components.Search.Input.Control searchInput;

        public override string GetScreenID()
        {
            return "Search";
        }

        public override string GetSubScreenID()
        {
            // when input is focused
            if (searchInput.IsInputSelected())
                return "Input";

            // when panels are used
            string path = "";
            // Example: a first panel whose parent is an element with id a, and a second whose
            // parent is a non-element cell of type T, give Panels-a-T. Panels with no parent, or
            // whose name comes out empty, add nothing. If no panel contributes, the result is an
            // empty string.
            foreach (Panel p in searchPanels.items)
            {
                if (p.data.parent == null)
                    continue;
                string n = "";
                if (p.data.parent.type == Cell.Type.ElementTarget)
                {
                    Element e = p.data.parent.elementTarget.GetElementOrCreatedGroupKeyElement();
                    if (e != null)
                        n = e.id;
                }
                else
                {
                    n = p.data.parent.type.ToString();
                }
                if (!string.IsNullOrEmpty(n))
                    path += ((string.IsNullOrEmpty(path) ? "Panels" : "") + "-" + n);
            }
            return path;
        }

        public override void Init(SSS3UIControl ui)
        {
            base.Init(ui);
        }
    }
}
