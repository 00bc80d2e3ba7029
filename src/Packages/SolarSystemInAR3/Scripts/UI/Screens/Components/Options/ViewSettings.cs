/*
 * Binds the options screen's buttons and slider to fields of the engine's SSS3Options, then
 * redraws their state every frame. Init runs once: it stores the UI control and attaches a click
 * handler to each button. Most handlers write a fixed true, false, 0 or 1, while the night-sky
 * guide buttons flip their flag. LateUpdate reads the same options back: each row's holder shows
 * unless its option reports valueHidden, and each button's sel flag follows the current value.
 * Because of this, highlights match the options however they were changed. The size slider runs
 * inverted against schematizeSizes and is updated without re-triggering its own handler.
 */
using com.soreuze.aspectratiocontroller;
using DrariFen.UI;
using UnityEngine;
using UnityEngine.UI;

namespace DrariFen.SSS3.UI.Screens.Components.Options
{
    public class ViewSettings : MonoBehaviour
    {
	    /// <summary>
	    /// UI control passed to Init; every read of the options property goes through it, so
	    /// LateUpdate depends on Init having run.
	    /// </summary>
	    SSS3UIControl ui;

	    /// <summary>
	    /// Load, save and reset call the options' PlayerPrefs and default methods; Load is shown
	    /// only while saved values exist.
	    /// </summary>
	    public UIButton buttonLoad;
	    public UIButton buttonSave;
	    public UIButton buttonResetDefaults;

	    /// <summary>
	    /// Size-scaling row; the slider and both buttons write the same number to schematizeSizes
	    /// and schematizeSizesArchive.
	    /// </summary>
	    public GameObject schematicHolder;
	    public Slider schematicSizesSlider;
	    public UIButton schematicSizesButtonLarge;
	    public UIButton schematicSizesButtonRealistic;

	    /// <summary>
	    /// Device-orientation row; the available and not-available holders are switched as an
	    /// opposite pair, and the type and smooth holders appear only while the option is on.
	    /// </summary>
	    public GameObject cameraDeviceOrientationHolder;
	    public GameObject cameraDeviceOrientationAvailableHolder;
	    public UIButton cameraDeviceOrientationEnabled;
	    public UIButton cameraDeviceOrientationDisabled;
	    public GameObject cameraDeviceOrientationTypeHolder;
	    public UIButton cameraDeviceOrientationTypeAccelerometer;
	    public UIButton cameraDeviceOrientationTypeGyroscope;
	    public GameObject cameraDeviceOrientationSmoothHolder;
	    public UIButton cameraDeviceOrientationSmoothEnabled;
	    public UIButton cameraDeviceOrientationSmoothDisabled;
	    public GameObject cameraDeviceOrientationNotAvailableHolder;

        /// <summary>
        /// Draggable-body row; the planet and moon buttons all write the single draggableBodies
        /// flag, and LateUpdate shows at most one of the two sub-rows.
        /// </summary>
        public GameObject draggableBodiesHolder;
	    public GameObject draggablePlanetsHolder;
	    public UIButton draggablePlanetsEnabled;
	    public UIButton draggablePlanetsDisabled;
	    public GameObject draggableMoonsHolder;
	    public UIButton draggableMoonsEnabled;
	    public UIButton draggableMoonsDisabled;

	    /// <summary>
	    /// Show/hide pairs: each holder hides when its option reports valueHidden, and the button
	    /// of the pair that matches the current value is lit.
	    /// </summary>
	    public GameObject planetsHolder;
	    public UIButton buttonPlanetsShow;
	    public UIButton buttonPlanetsHide;
	    public GameObject moonsHolder;
	    public UIButton buttonMoonsShow;
	    public UIButton buttonMoonsHide;
	    public GameObject dwarfsHolder;
	    public UIButton buttonDwarfsShow;
	    public UIButton buttonDwarfsHide;
	    public GameObject cometsHolder;
	    public UIButton buttonCometsShow;
	    public UIButton buttonCometsHide;
	    public GameObject spacecraftsHolder;
	    public UIButton buttonSpacecraftsShow;
	    public UIButton buttonSpacecraftsHide;
	    public GameObject starsHolder;
	    public UIButton buttonStarsShow;
	    public UIButton buttonStarsHide;
	    public GameObject starsTopicsMainHolder;
	    public UIButton buttonStarsTopicsMainShow;
	    public UIButton buttonStarsTopicsMainHide;
	    public GameObject messierObjectsHolder;
	    public UIButton buttonMessierObjectsShow;
	    public UIButton buttonMessierObjectsHide;
	    public GameObject messierObjectsTopicsHolder;
	    public UIButton buttonMessierObjectsTopicsShow;
	    public UIButton buttonMessierObjectsTopicsHide;
	    public GameObject starsPositionLinesHolder;
	    public UIButton buttonStarPositionLinesShow;
	    public UIButton buttonStarPositionLinesHide;
	    public GameObject constellationLinesHolder;
	    public UIButton buttonConstellationLinesShow;
	    public UIButton buttonConstellationLinesHide;
	    /// <summary>
	    /// Asterisms and boundaries buttons each set only their own flag to true; this holder
	    /// follows the constellation-lines option.
	    /// </summary>
	    public GameObject constellationLinesTypeHolder;
	    public UIButton buttonConstellationsLinesAsterisms;
	    public UIButton buttonConstellationsLinesBoundaries;
	    public GameObject constellationNamesHolder;
	    public UIButton buttonConstellationsNamesShow;
	    public UIButton buttonConstellationsNamesHide;
	    public GameObject constellationNamesInLatinHolder;
	    public UIButton buttonConstellationsNamesInLatinOn;
	    public UIButton buttonConstellationsNamesInLatinOff;
	    public GameObject asteroidBeltHolder;
	    public UIButton buttonAsteroidBeltShow;
	    public UIButton buttonAsteroidBeltHide;
	    public GameObject pathLinesHolder;
	    public UIButton buttonPathLinesShow;
	    public UIButton buttonPathLinesHide;
	    public GameObject scaleGridHolder;
	    public UIButton buttonScaleGridShow;
	    public UIButton buttonScaleGridHide;
	    public GameObject groundAndAtmosphereHolder;
	    public UIButton buttonGroundAndAtmosphereShow;
	    public UIButton buttonGroundAndAtmosphereHide;
	    public GameObject distantNamesAndLinesHolder;
	    public UIButton buttonDistantNamesAndLinesShow;
	    public UIButton buttonDistantNamesAndLinesHide;

	    /// <summary>
	    /// These buttons toggle their flags instead of setting them; the whole holder follows
	    /// showAzimutalLine.valueHidden alone.
	    /// </summary>
	    public GameObject nightskyGuidesHolder;
	    public UIButton buttonAzimutalLine, buttonAzimutalGrid;
	    public UIButton buttonEquatorialLine, buttonEquatorialGrid;
	    public UIButton buttonEclipticLine, buttonEclipticGrid;
	    public UIButton buttonGalacticLine, buttonGalacticGrid;

        /// <summary>
        /// Parent holder, shown while at least one of its two selectable rows is shown.
        /// </summary>
        public GameObject selectableHolder;
	    public GameObject selectableStarsHolder;
	    public UIButton buttonSelectableStarsOn;
	    public UIButton buttonSelectableStarsOff;
	    public GameObject selectableConstellationsHolder;
	    public UIButton buttonSelectableConstellationsOn;
	    public UIButton buttonSelectableConstellationsOff;

        /// <summary>
        /// Set by the first Init so that later calls return before any handler is added a second
        /// time.
        /// </summary>
        bool initDone = false;

        /// <summary>
        /// Re-reads ui.engine.options on each access, so it needs ui to be set by Init first.
        /// </summary>
        SSS3Options options => ui.engine.options;

        /// <summary>
        /// Wires every button and the slider to its option; must be called before LateUpdate can do
        /// anything useful.
        /// </summary>
        public void Init(SSS3UIControl _ui)
        {
	        // Without this guard a second Init would subscribe every handler again. A toggle
	        // button would then flip its flag twice per click and seem to do nothing.
	        if (initDone) return;
	        initDone = true;

	        ui = _ui;

	        // The lambdas below capture this local, so they write to the options object read at
	        // Init time rather than re-reading ui.engine.options on each click.
	        var options = this.options;
	        #region buttonLoad

	        // Reloads values stored in PlayerPrefs; LateUpdate hides this button unless
	        // HasPlayerPrefsValuesSaved returns true.
	        buttonLoad.onClick += () => { options.LoadPlayerPrefsValues(); };

	        #endregion

	        #region buttonSave

	        // After a save, HasPlayerPrefsValuesSaved decides whether LateUpdate shows the Load
	        // button.
	        buttonSave.onClick += () =>
	        {
		        options.SavePlayerPrefsValues();
	        };

	        #endregion

	        #region buttonResetDefaults

	        buttonResetDefaults.onClick += () =>
	        {
		        options.ResetDefaultValues(false);
	        };

	        #endregion


	        // The listener is attached here once; LateUpdate detaches and re-attaches it around
	        // its own write to the slider.
	        schematicSizesSlider.onValueChanged.AddListener(OnSchematicSizesSlider);
            
	        #region schematicSizesButtonLarge

	        // Large stores 1 in both fields; LateUpdate then lights this button because 1 >= 0.001
	        // and moves the slider to 1 - 1 = 0.
	        schematicSizesButtonLarge.onClick += () =>
	        {
		        options.schematizeSizes.v = 1;
		        options.schematizeSizesArchive.v = 1;
	        };

	        #endregion

	        #region schematicSizesButtonRealistic

	        // Realistic stores 0, which is below the 0.001 threshold, so LateUpdate lights this
	        // button and moves the slider to 1.
	        schematicSizesButtonRealistic.onClick += () =>
	        {
		        options.schematizeSizes.v = 0;
		        options.schematizeSizesArchive.v = 0;
	        };

	        #endregion



	        #region cameraDeviceOrientationEnabled

	        // Only the stored flag changes. LateUpdate keeps the available holder, which contains
	        // these buttons, hidden because orientationAvailable is false there.
	        cameraDeviceOrientationEnabled.onClick += () =>
	        {
		        options.cameraDeviceOrientation.v = true;
	        };

	        #endregion

	        #region cameraDeviceOrientationDisabled

	        cameraDeviceOrientationDisabled.onClick += () =>
	        {
		        options.cameraDeviceOrientation.v = false;
	        };

	        #endregion

	        #region cameraDeviceOrientationTypeAccelerometer

	        // Sets only the accelerometer flag; the gyroscope flag is left as it is, and each
	        // button's light follows its own flag.
	        cameraDeviceOrientationTypeAccelerometer.onClick += () =>
	        {
		        options.cameraDeviceOrientationAccelerometer.v = true;
	        };

	        #endregion

	        #region cameraDeviceOrientationTypeGyroscope

	        // Sets only the gyroscope flag; the accelerometer flag is not cleared here.
	        cameraDeviceOrientationTypeGyroscope.onClick += () =>
	        {
		        options.cameraDeviceOrientationGyroscope.v = true;
	        };

	        #endregion

	        #region cameraDeviceOrientationSmoothEnabled

	        // Smooth on/off write one flag; the smooth holder appears only while device
	        // orientation is on.
	        cameraDeviceOrientationSmoothEnabled.onClick += () =>
	        {
		        options.cameraDeviceOrientationSmooth.v = true;
	        };

	        #endregion

	        #region cameraDeviceOrientationSmoothDisabled

	        cameraDeviceOrientationSmoothDisabled.onClick += () =>
	        {
		        options.cameraDeviceOrientationSmooth.v = false;
	        };

	        #endregion

            
	        #region draggablePlanetsEnabled

	        // The planet and moon buttons write the same draggableBodies flag. Enabling from
	        // either row therefore lights Enabled in both rows.
	        draggablePlanetsEnabled.onClick += () =>
	        {
		        options.draggableBodies.v = true;
	        };

	        #endregion

	        #region draggablePlanetsDisabled

	        draggablePlanetsDisabled.onClick += () =>
	        {
		        options.draggableBodies.v = false;
	        };

	        #endregion

	        #region draggableMoonsEnabled

	        // Same flag as the planet row; only the row chosen by draggableParentType is visible.
	        draggableMoonsEnabled.onClick += () =>
	        {
		        options.draggableBodies.v = true;
	        };

	        #endregion

	        #region draggableMoonsDisabled

	        draggableMoonsDisabled.onClick += () =>
	        {
		        options.draggableBodies.v = false;
	        };

	        #endregion



	        #region buttonPlanetsShow

	        // Each show/hide pair below writes true or false to one flag; LateUpdate reflects the
	        // new value on its next run.
	        buttonPlanetsShow.onClick += () =>
	        {
		        options.showPlanets.v = true;
	        };

	        #endregion

	        #region buttonPlanetsHide

	        buttonPlanetsHide.onClick += () =>
	        {
                options.showPlanets.v = false;
	        };

	        #endregion

	        #region buttonMoonsShow

	        buttonMoonsShow.onClick += () =>
	        {
                options.showMoons.v = true;
	        };

	        #endregion

	        #region buttonMoonsHide

	        buttonMoonsHide.onClick += () =>
	        {
                options.showMoons.v = false;
	        };

	        #endregion

	        #region buttonDwarfsShow

	        buttonDwarfsShow.onClick += () =>
	        {
                options.showDwarfs.v = true;
	        };

	        #endregion

	        #region buttonDwarfsHide

	        buttonDwarfsHide.onClick += () =>
	        {
                options.showDwarfs.v = false;
	        };

	        #endregion

	        #region buttonCometsShow

	        buttonCometsShow.onClick += () =>
	        {
                options.showComets.v = true;
	        };

	        #endregion

	        #region buttonCometsHide

	        buttonCometsHide.onClick += () =>
	        {
                options.showComets.v = false;
	        };

	        #endregion
	        
	        #region buttonSpacecraftsShow

	        buttonSpacecraftsShow.onClick += () =>
	        {
                options.showSpacecrafts.v = true;
	        };

	        #endregion

	        #region buttonSpacecraftsHide

	        buttonSpacecraftsHide.onClick += () =>
	        {
                options.showSpacecrafts.v = false;
	        };

	        #endregion

	        #region buttonStarsShow

	        // Stars and their topics have separate flags and rows, so hiding stars leaves
	        // showStarsTopicsMain unchanged.
	        buttonStarsShow.onClick += () =>
	        {
                options.showStars.v = true;
	        };

	        #endregion

	        #region buttonStarsHide

	        buttonStarsHide.onClick += () =>
	        {
                options.showStars.v = false;
	        };

	        #endregion

	        #region buttonStarsTopicsMainShow

	        buttonStarsTopicsMainShow.onClick += () =>
	        {
                options.showStarsTopicsMain.v = true;
	        };

	        #endregion

	        #region buttonStarsTopicsMainHide

	        buttonStarsTopicsMainHide.onClick += () =>
	        {
                options.showStarsTopicsMain.v = false;
	        };

	        #endregion

	        #region buttonMessierObjectsShow

	        buttonMessierObjectsShow.onClick += () =>
	        {
                options.showMessierObjects.v = true;
	        };

	        #endregion

	        #region buttonMessierObjectsHide

	        buttonMessierObjectsHide.onClick += () =>
	        {
                options.showMessierObjects.v = false;
	        };

	        #endregion

	        #region buttonMessierObjectsTopicsShow

	        buttonMessierObjectsTopicsShow.onClick += () =>
	        {
                options.showMessierObjectsTopics.v = true;
	        };

	        #endregion

	        #region buttonMessierObjectsTopicsHide

	        buttonMessierObjectsTopicsHide.onClick += () =>
	        {
                options.showMessierObjectsTopics.v = false;
	        };

	        #endregion
            
	        #region buttonStarPositionLinesShow

	        buttonStarPositionLinesShow.onClick += () =>
	        {
                options.showStarPositionLines.v = true;
	        };

	        #endregion

	        #region buttonStarPositionLinesHide

	        buttonStarPositionLinesHide.onClick += () =>
	        {
                options.showStarPositionLines.v = false;
	        };

	        #endregion

	        #region buttonConstellationLinesShow

	        buttonConstellationLinesShow.onClick += () =>
	        {
                options.showConstellationLines.v = true;
	        };

	        #endregion

	        #region buttonConstellationLinesHide

	        buttonConstellationLinesHide.onClick += () =>
	        {
                options.showConstellationLines.v = false;
	        };

	        #endregion

	        #region buttonConstellationsNamesShow

	        buttonConstellationsNamesShow.onClick += () =>
	        {
                options.showConstellationNames.v = true;
	        };

	        #endregion

	        #region buttonConstellationsNamesHide

	        buttonConstellationsNamesHide.onClick += () =>
	        {
                options.showConstellationNames.v = false;
	        };

	        #endregion

	        #region buttonConstellationsNamesInLatinOn

	        buttonConstellationsNamesInLatinOn.onClick += () =>
	        {
                options.constellationNamesLatin.v = true;
	        };

	        #endregion

	        #region buttonConstellationsNamesInLatinOff

	        buttonConstellationsNamesInLatinOff.onClick += () =>
	        {
                options.constellationNamesLatin.v = false;
	        };

	        #endregion

	        #region buttonConstellationsLinesAsterisms

	        // Turning asterisms on does not turn boundaries off; both buttons can end up lit at
	        // once.
	        buttonConstellationsLinesAsterisms.onClick += () =>
	        {
                options.showConstellationAsterisms.v = true;
	        };

	        #endregion

	        #region buttonConstellationsLinesBoundaries

	        // Turning boundaries on does not turn asterisms off; neither button in this file ever
	        // writes false to either flag.
	        buttonConstellationsLinesBoundaries.onClick += () =>
	        {
                options.showConstellationBoundaries.v = true;
	        };

	        #endregion

	        #region buttonAsteroidsShow

	        buttonAsteroidBeltShow.onClick += () =>
	        {
                options.showAsteroidBelt.v = true;
	        };

	        #endregion

	        #region buttonAsteroidsHide

	        buttonAsteroidBeltHide.onClick += () =>
	        {
                options.showAsteroidBelt.v = false;
	        };

	        #endregion

	        #region buttonScaleGridShow

	        buttonScaleGridShow.onClick += () =>
	        {
                options.showScaleGrid.v = true;
	        };

	        #endregion

	        #region buttonScaleGridHide

	        buttonScaleGridHide.onClick += () =>
	        {
                options.showScaleGrid.v = false;
	        };

	        #endregion

	        #region buttonPathLinesShow

	        buttonPathLinesShow.onClick += () =>
	        {
                options.showPathLines.v = true;
	        };

	        #endregion

	        #region buttonPathLinesHide

	        buttonPathLinesHide.onClick += () =>
	        {
                options.showPathLines.v = false;
	        };

	        #endregion

	        #region buttonGroundAndAtmosphereShow

	        buttonGroundAndAtmosphereShow.onClick += () =>
	        {
                options.showGroundAndAtmosphere.v = true;
	        };

	        #endregion

	        #region buttonGroundAndAtmosphereHide

	        buttonGroundAndAtmosphereHide.onClick += () =>
	        {
                options.showGroundAndAtmosphere.v = false;
	        };

	        #endregion

	        #region buttonDistantNamesAndLinesShow

	        buttonDistantNamesAndLinesShow.onClick += () =>
	        {
                options.showDistantNamesAndLines.v = true;
	        };

	        #endregion

	        #region buttonDistantNamesAndLinesHide

	        buttonDistantNamesAndLinesHide.onClick += () =>
	        {
                options.showDistantNamesAndLines.v = false;
	        };

	        #endregion



	        #region buttonAzimutalLine

	        // Each guide button flips its flag, so clicking a lit button turns it off; for
	        // example, false becomes true and a second click returns it to false.
	        buttonAzimutalLine.onClick += () =>
	        {
                options.showAzimutalLine.v = !options.showAzimutalLine.v;
	        };

	        #endregion

	        #region buttonAzimutalGrid

	        buttonAzimutalGrid.onClick += () =>
	        {
                options.showAzimutalGrid.v = !options.showAzimutalGrid.v;
	        };

	        #endregion



	        #region buttonEquatorialLine

	        buttonEquatorialLine.onClick += () =>
	        {
                options.showEquatorialLine.v = !options.showEquatorialLine.v;
	        };

	        #endregion

	        #region buttonEquatorialGrid

	        buttonEquatorialGrid.onClick += () =>
	        {
                options.showEquatorialGrid.v = !options.showEquatorialGrid.v;
	        };

	        #endregion



	        #region buttonEclipticLine

	        buttonEclipticLine.onClick += () =>
	        {
                options.showEclipticLine.v = !options.showEclipticLine.v;
	        };

	        #endregion

	        #region buttonEclipticGrid

	        buttonEclipticGrid.onClick += () =>
	        {
                options.showEclipticGrid.v = !options.showEclipticGrid.v;
	        };

	        #endregion



	        #region buttonGalacticLine

	        buttonGalacticLine.onClick += () =>
	        {
                options.showGalacticLine.v = !options.showGalacticLine.v;
	        };

	        #endregion

	        #region buttonGalacticGrid

	        buttonGalacticGrid.onClick += () =>
	        {
                options.showGalacticGrid.v = !options.showGalacticGrid.v;
	        };

	        #endregion



	        #region buttonSelectableStarsOn

	        // Selectable stars and constellations each have their own on/off pair and their own
	        // row visibility.
	        buttonSelectableStarsOn.onClick += () =>
	        {
                options.selectableStars.v = true;
	        };

	        #endregion

	        #region buttonSelectableStarsOff

	        buttonSelectableStarsOff.onClick += () =>
	        {
                options.selectableStars.v = false;
	        };

	        #endregion



	        #region buttonSelectableConstellationsOn

	        buttonSelectableConstellationsOn.onClick += () =>
	        {
                options.selectableConstellations.v = true;
	        };

	        #endregion

	        #region buttonSelectableConstellationsOff

	        buttonSelectableConstellationsOff.onClick += () =>
	        {
                options.selectableConstellations.v = false;
	        };

	        #endregion
        }

        /// <summary>
        /// The slider runs opposite to the option: slider 0 stores 1 (large) and slider 1 stores 0
        /// (realistic). For example, slider 0.25 stores 0.75 in both fields. It reads the slider's
        /// value property rather than the parameter.
        /// </summary>
        void OnSchematicSizesSlider(float value)
        {
	        var value2 = 1f - schematicSizesSlider.value;
	        options.schematizeSizes.v = value2;
	        options.schematizeSizesArchive.v = value2;
        }

        /// <summary>
        /// Runs every frame and rewrites the visibility and highlight of every control from the
        /// options, so no change tracking is needed; it depends on ui having been set by Init.
        /// </summary>
        void LateUpdate()
        {
	        var options = this.options;

	        // Logs and skips the frame when the engine has no options object, leaving every
	        // control as it was.
	        if (options == null)
	        {
		        Debug.LogError($"{nameof(SSS3Options)} class reference missing from {nameof(ViewSettings)}");
		        return;
	        }

	        // Load is offered only while saved values exist.
	        buttonLoad.gameObject.SetActive(options.HasPlayerPrefsValuesSaved());

	        schematicHolder.gameObject.SetActive(!options.schematizeSizes.valueHidden);
	        // Setting Slider.value raises onValueChanged when the value changes. Detaching the
	        // listener first keeps this redraw from writing back through OnSchematicSizesSlider.
	        schematicSizesSlider.onValueChanged.RemoveListener(OnSchematicSizesSlider);
	        // Inverse mapping; for example, schematizeSizes 0.75 puts the slider at 0.25.
	        schematicSizesSlider.value = 1f - options.schematizeSizes.v;
	        schematicSizesSlider.onValueChanged.AddListener(OnSchematicSizesSlider);
	        // At least 0.001 counts as large and anything below as realistic, so exactly one of
	        // the two buttons is lit. For example, 0.0005 lights Realistic.
	        schematicSizesButtonLarge.sel.v = options.schematizeSizes.v >= .001f;
	        // Reads the same options through ui.engine again instead of the local; both refer to
	        // the same object.
	        schematicSizesButtonRealistic.sel.v = ui.engine.options.schematizeSizes.v < .001f;

	        draggableBodiesHolder.SetActive(!options.draggableBodies.valueHidden);
	        {
		        var enablePlanets = false;
		        var enableMoons = false;
		        // A Planet parent shows only the moons row and a Star parent shows only the
		        // planets row. Any other type leaves both rows hidden.
		        switch (options.draggableParentType)
		        {
			        case Body.BodyType.Planet: {
				        enableMoons = true;
			        } break;
			        case Body.BodyType.Star: {
				        enablePlanets = true;
			        } break;
		        }
		        draggablePlanetsHolder.SetActive(enablePlanets);
		        draggableMoonsHolder.SetActive(enableMoons);
	        }
	        // All four buttons follow draggableBodies, so the Enabled/Disabled lights are
	        // identical in both rows.
	        draggablePlanetsEnabled.sel.v = options.draggableBodies.v;
	        draggablePlanetsDisabled.sel.v = !options.draggableBodies.v;
	        draggableMoonsEnabled.sel.v = options.draggableBodies.v;
	        draggableMoonsDisabled.sel.v = !options.draggableBodies.v;
            
	        cameraDeviceOrientationHolder.SetActive(!options.cameraDeviceOrientation.valueHidden);
	        {
		        // Fixed at false, so every frame shows the not-available holder and hides the
		        // available one.
		        var orientationAvailable = false;
		        cameraDeviceOrientationAvailableHolder.SetActive(orientationAvailable);
		        cameraDeviceOrientationNotAvailableHolder.SetActive(!orientationAvailable);
	        }

	        cameraDeviceOrientationEnabled.sel.v = options.cameraDeviceOrientation.v;
	        cameraDeviceOrientationDisabled.sel.v = !options.cameraDeviceOrientation.v;
	        // Type and smooth choices appear only while device orientation is on.
	        cameraDeviceOrientationTypeHolder.SetActive(options.cameraDeviceOrientation.v);
	        // Each type button hides on its own valueHidden and is lit from its own flag, so both,
	        // one or neither can be lit.
	        cameraDeviceOrientationTypeAccelerometer.gameObject.SetActive(!options.cameraDeviceOrientationAccelerometer.valueHidden);
	        cameraDeviceOrientationTypeGyroscope.gameObject.SetActive(!options.cameraDeviceOrientationGyroscope.valueHidden);
	        cameraDeviceOrientationTypeAccelerometer.sel.v = options.cameraDeviceOrientationAccelerometer.v;
	        cameraDeviceOrientationTypeGyroscope.sel.v = options.cameraDeviceOrientationGyroscope.v;
	        cameraDeviceOrientationSmoothHolder.SetActive(options.cameraDeviceOrientation.v);
	        cameraDeviceOrientationSmoothEnabled.sel.v = options.cameraDeviceOrientationSmooth.v;
	        cameraDeviceOrientationSmoothDisabled.sel.v = !options.cameraDeviceOrientationSmooth.v;

	        // Same pattern for each category below: hide the row on valueHidden, then light Show
	        // when the flag is true and Hide when it is false, so exactly one of each pair is lit.
	        planetsHolder.gameObject.SetActive(!options.showPlanets.valueHidden);
	        buttonPlanetsShow.sel.v = options.showPlanets.v;
	        buttonPlanetsHide.sel.v = !options.showPlanets.v;

	        moonsHolder.gameObject.SetActive(!options.showMoons.valueHidden);
	        buttonMoonsShow.sel.v = options.showMoons.v;
	        buttonMoonsHide.sel.v = !options.showMoons.v;

	        dwarfsHolder.gameObject.SetActive(!options.showDwarfs.valueHidden);
	        buttonDwarfsShow.sel.v = options.showDwarfs.v;
	        buttonDwarfsHide.sel.v = !options.showDwarfs.v;

	        cometsHolder.gameObject.SetActive(!options.showComets.valueHidden);
	        buttonCometsShow.sel.v = options.showComets.v;
	        buttonCometsHide.sel.v = !options.showComets.v;

	        spacecraftsHolder.gameObject.SetActive(!options.showSpacecrafts.valueHidden);
	        buttonSpacecraftsShow.sel.v = options.showSpacecrafts.v;
	        buttonSpacecraftsHide.sel.v = !options.showSpacecrafts.v;

	        starsHolder.gameObject.SetActive(!options.showStars.valueHidden);
	        buttonStarsShow.sel.v = options.showStars.v;
	        buttonStarsHide.sel.v = !options.showStars.v;

	        starsTopicsMainHolder.gameObject.SetActive(!options.showStarsTopicsMain.valueHidden);
	        buttonStarsTopicsMainShow.sel.v = options.showStarsTopicsMain.v;
	        buttonStarsTopicsMainHide.sel.v = !options.showStarsTopicsMain.v;

	        messierObjectsHolder.gameObject.SetActive(!options.showMessierObjects.valueHidden);
	        buttonMessierObjectsShow.sel.v = options.showMessierObjects.v;
	        buttonMessierObjectsHide.sel.v = !options.showMessierObjects.v;

	        messierObjectsTopicsHolder.gameObject.SetActive(!options.showMessierObjectsTopics.valueHidden);
	        buttonMessierObjectsTopicsShow.sel.v = options.showMessierObjectsTopics.v;
	        buttonMessierObjectsTopicsHide.sel.v = !options.showMessierObjectsTopics.v;

	        starsPositionLinesHolder.gameObject.SetActive(!options.showStarPositionLines.valueHidden);
	        buttonStarPositionLinesShow.sel.v = options.showStarPositionLines.v;
	        buttonStarPositionLinesHide.sel.v = !options.showStarPositionLines.v;

	        constellationLinesHolder.gameObject.SetActive(!options.showConstellationLines.valueHidden);
	        buttonConstellationLinesShow.sel.v = options.showConstellationLines.v;
	        buttonConstellationLinesHide.sel.v = !options.showConstellationLines.v;

	        // The type row follows the constellation-lines option's valueHidden, not that of
	        // asterisms or boundaries; those two lights are independent of each other.
	        constellationLinesTypeHolder.gameObject.SetActive(!options.showConstellationLines.valueHidden);
	        buttonConstellationsLinesAsterisms.sel.v = options.showConstellationAsterisms.v;
	        buttonConstellationsLinesBoundaries.sel.v = options.showConstellationBoundaries.v;

	        constellationNamesHolder.gameObject.SetActive(!options.showConstellationNames.valueHidden);
	        buttonConstellationsNamesShow.sel.v = options.showConstellationNames.v;
	        buttonConstellationsNamesHide.sel.v = !options.showConstellationNames.v;

	        // Latin names have their own row and flag, separate from whether constellation names
	        // are shown.
	        constellationNamesInLatinHolder.gameObject.SetActive(!options.constellationNamesLatin.valueHidden);
	        buttonConstellationsNamesInLatinOn.sel.v = options.constellationNamesLatin.v;
	        buttonConstellationsNamesInLatinOff.sel.v = !options.constellationNamesLatin.v;

	        asteroidBeltHolder.gameObject.SetActive(!options.showAsteroidBelt.valueHidden);
	        buttonAsteroidBeltShow.sel.v = options.showAsteroidBelt.v;
	        buttonAsteroidBeltHide.sel.v = !options.showAsteroidBelt.v;

	        pathLinesHolder.gameObject.SetActive(!options.showPathLines.valueHidden);
	        buttonPathLinesShow.sel.v = options.showPathLines.v;
	        buttonPathLinesHide.sel.v = !options.showPathLines.v;

	        scaleGridHolder.gameObject.SetActive(!options.showScaleGrid.valueHidden);
	        buttonScaleGridShow.sel.v = options.showScaleGrid.v;
	        buttonScaleGridHide.sel.v = !options.showScaleGrid.v;

	        groundAndAtmosphereHolder.gameObject.SetActive(!options.showGroundAndAtmosphere.valueHidden);
	        buttonGroundAndAtmosphereShow.sel.v = options.showGroundAndAtmosphere.v;
	        buttonGroundAndAtmosphereHide.sel.v = !options.showGroundAndAtmosphere.v;

	        distantNamesAndLinesHolder.gameObject.SetActive(!options.showDistantNamesAndLines.valueHidden);
	        buttonDistantNamesAndLinesShow.sel.v = options.showDistantNamesAndLines.v;
	        buttonDistantNamesAndLinesHide.sel.v = !options.showDistantNamesAndLines.v;

	        // The guide holder follows only showAzimutalLine.valueHidden; the other guide options
	        // affect only their button lights.
	        nightskyGuidesHolder.gameObject.SetActive(!options.showAzimutalLine.valueHidden);
	        // Guide buttons are single toggles, lit while their flag is true.
	        buttonAzimutalLine.sel.v = options.showAzimutalLine.v;
	        buttonAzimutalGrid.sel.v = options.showAzimutalGrid.v;
	        buttonEquatorialLine.sel.v = options.showEquatorialLine.v;
	        buttonEquatorialGrid.sel.v = options.showEquatorialGrid.v;
	        buttonEclipticLine.sel.v = options.showEclipticLine.v;
	        buttonEclipticGrid.sel.v = options.showEclipticGrid.v;
	        buttonGalacticLine.sel.v = options.showGalacticLine.v;
	        buttonGalacticGrid.sel.v = options.showGalacticGrid.v;

	        // Shown when at least one selectable row is shown; for example, hidden stars with
	        // visible constellations keep the parent on.
	        selectableHolder.gameObject.SetActive(!options.selectableStars.valueHidden || !options.selectableConstellations.valueHidden);
	        selectableStarsHolder.gameObject.SetActive(!options.selectableStars.valueHidden);
	        buttonSelectableStarsOn.sel.v = options.selectableStars.v;
	        buttonSelectableStarsOff.sel.v = !options.selectableStars.v;
	        selectableConstellationsHolder.gameObject.SetActive(!options.selectableConstellations.valueHidden);
	        buttonSelectableConstellationsOn.sel.v = options.selectableConstellations.v;
	        buttonSelectableConstellationsOff.sel.v = !options.selectableConstellations.v;
        }
    }
}
