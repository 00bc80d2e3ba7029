/// <summary>
/// Holds the near-stars view's display settings and applies each change to its constellation lines,
/// major-star labels and lines, ground grid, screen topics and star selection. The constructor
/// collects the eight flags into options, groups the local constellation lines with the major-star
/// lines, and makes show_majorstars lead its names and lines. ResetDefaults starts every flag on
/// except the local lines and selection. Handlers are attached and detached in matching
/// AddListeners and RemoveListeners calls.
/// </summary>
public class Options_View_StarsNear : Options
{
    // Variables
    // *********
    public ViewStarsNear view;

    private OptionsListWithMaster[] optionsMaster;
    private OptionsOnlyOne[] optionsOnlyOne;

    public Value show_constellation_lines = new Value("show_constellation_lines");
    public Value show_constellation_lines_local = new Value("show_constellation_lines_local");
    public Value show_majorstars = new Value("show_majorstars");
    public Value show_majorstars_names = new Value("show_majorstars_names");
    public Value show_majorstars_lines = new Value("show_majorstars_lines");
    public Value show_groundGrid = new Value("show_groundGrid");
    public Value show_screenTopics = new Value("show_screenTopics");
    public Value selectable_stars = new Value("selectable_stars");


    // Functions
    // *********
    public Options_View_StarsNear()
    {
        options = new Value[] {
            show_constellation_lines, show_constellation_lines_local, show_majorstars, show_majorstars_names,
            show_majorstars_lines, show_groundGrid, show_screenTopics, selectable_stars
        };
        optionsOnlyOne = new OptionsOnlyOne[]
        {
            new OptionsOnlyOne(show_constellation_lines_local, show_majorstars_lines),
        };
        optionsMaster = new OptionsListWithMaster[]
        {
            new OptionsListWithMaster(show_majorstars, true, true, show_majorstars_names, show_majorstars_lines),
        };
    }
    public override void ResetDefaults()
    {
        show_constellation_lines.v = true;
        show_constellation_lines_local.v = false;
        show_majorstars.v = true;
        show_majorstars_names.v = true;
        show_majorstars_lines.v = true;
        show_groundGrid.v = true;
        show_screenTopics.v = true;
        selectable_stars.v = false;
    }
    public override void AddListeners()
    {
        show_constellation_lines.changeBool += ShowConstellationLines;
        show_constellation_lines_local.changeBool += ShowConstellationLinesLocal;
        show_majorstars.changeBool += ShowMajorStars;
        show_majorstars_names.changeBool += ShowMajorStarsNames;
        show_majorstars_lines.changeBool += ShowMajorStarsLines;
        show_groundGrid.changeBool += ShowGroundGrid;
        show_screenTopics.changeBool += ShowScreenTopics;
        selectable_stars.changeBool += SetSelectableStars;
    }
    public override void RemoveListeners()
    {
        show_constellation_lines.changeBool -= ShowConstellationLines;
        show_constellation_lines_local.changeBool -= ShowConstellationLinesLocal;
        show_majorstars.changeBool -= ShowMajorStars;
        show_majorstars_names.changeBool -= ShowMajorStarsNames;
        show_majorstars_lines.changeBool -= ShowMajorStarsLines;
        show_groundGrid.changeBool -= ShowGroundGrid;
        show_screenTopics.changeBool -= ShowScreenTopics;
        selectable_stars.changeBool -= SetSelectableStars;
    }

    public void ShowConstellationLines(bool v)
    {
        // Both constellation handlers ignore v and pass both stored flags, so the view decides
        // from the pair whichever one changed.
        view.ShowConstellationLinesOverride(show_constellation_lines.v, show_constellation_lines_local.v);
    }

    public void ShowConstellationLinesLocal(bool v)
    {
        view.ShowConstellationLinesOverride(show_constellation_lines.v, show_constellation_lines_local.v);
    }

    public void ShowMajorStars(bool v)
    {
    }

    public void ShowMajorStarsNames(bool v)
    {
        Control.A.stars.starsTopics.SetActive(v);
        // All solar-system labels are cleared first and then only the Sun label is put back
        // according to v, so no other solar-system label stays on after this handler, whatever v
        // is.
        Control.A.solarSystem.Topics.DisableAll();
        Control.A.solarSystem.Topics.EnableType(SolarBodyTopicList.Type.Sun, v);
        view.starLines.EnableTopics(v);
    }

    public void ShowMajorStarsLines(bool v)
    {
        // Only the line part of the star lines is toggled; their labels follow the names flag.
        view.starLines.EnableLines(v);
    }

    public void ShowGroundGrid(bool v)
    {
        view.groundGrid.gameObject.SetActive(v);
    }

    public void ShowScreenTopics(bool v)
    {
        view.screenTopics.control.SetActive(v);
    }

    public void SetSelectableStars(bool v)
    {
        // In this view, star selection also controls whether solar-system bodies can be selected.
        Control.A.solarSystem.Selection.selectable = v;
        Control.A.stars.selection.hoverable = v;
        Control.A.stars.selection.selectable = v;
        // Enabling clears any constellation hover and selection, and disabling clears the star
        // ones, even though this class has no constellation selection flag of its own.
        if (v)
        {
            Control.A.stars.selection.constOver.v = null;
            Control.A.stars.selection.constSel.v = null;
        }
        else
        {
            Control.A.stars.selection.starOver.v = null;
            Control.A.stars.selection.starSel.v = null;
        }
    }
}
