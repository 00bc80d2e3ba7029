/*
 * Lists the dates that can be picked for one celestial body: its current position when the current
 * date is allowed for it, stored comet dates, and a spacecraft launch date. SetBody rebuilds the
 * button list only when the body, or whether its current position is available, changes.
 * BodyHasDates answers the same question without building anything. Pressing a date closes the
 * screen, sets the engine's date and play mode, and runs a search on the body. Labels are
 * re-translated whenever LateUpdate sees the language code change.
 */
using I2.Loc;
using DrariFen.SSS3.UI.Screens.Components.BodyDates;
using DrariFen.UI;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace DrariFen.SSS3.UI.Screens
{
    public class SSS3UIScreen_BodyDates : SSS3UIScreen
    {
        public TextMeshProUGUI fieldName;
        public TextMeshProUGUI fieldType;
        public ButtonsList buttonsList;
        public GameObject holderNotAvailableInDate;






        public UIButton buttonCancel;





        public override string GetScreenID() { return "BodyDates"; }




        public override void Init( SSS3UIControl _ui )
        {
            base.Init( _ui );

            buttonsList.buttonAction += ButtonAction;

            buttonCancel.onClick += ActionClose;
        }





        /// <summary>
        /// Read by UpdateLanguage and ButtonAction, so a non-null body must be set through SetBody
        /// before the screen is used.
        /// </summary>
        private Body body = null;

        /// <summary>
        /// Whether the body's current position was allowed when the list was last built. A change
        /// in this value alone forces a rebuild.
        /// </summary>
        private bool bodyHasCurrentPositionAllowed = false;

        /// <summary>
        /// The not-available notice is toggled even when the body is null. A repeat call with the
        /// same body and the same availability returns before rebuilding. For example, if the
        /// current date leaves a comet's allowed range, the list is rebuilt without the
        /// current-position button.
        /// </summary>
        public void SetBody( Body _body, bool _showTextNotAvailableInDate )
        {
            holderNotAvailableInDate.gameObject.SetActive( _showTextNotAvailableInDate );

            if ( _body == null ) { return; }
            bool _bodyHasCurrentPositionAllowed = _body.calc.IsJDAllowed( Date.JDNow() );

            if ( body == _body && bodyHasCurrentPositionAllowed == _bodyHasCurrentPositionAllowed ) { return; }
            body = _body;
            bodyHasCurrentPositionAllowed = _bodyHasCurrentPositionAllowed;


            buttonsList.ClearItems();

            // The current-position button is added before the type-specific dates, and SetDate
            // receives true for it. ButtonAction's dateIsNow check treats such a button as live
            // time.
            if ( bodyHasCurrentPositionAllowed == true )
            {
                Button button = buttonsList.AddItem();
                button.name = "Button_CurrentPosition";
                button.SetDate( System.DateTime.UtcNow, true );
                button.localizedTypePath = "ui/bodyMenu/currentPosition";
            }

            switch ( body.type )
            {
                case Body.BodyType.Comet:
                    List<CometDatesTable.Date> bodyDates = CometDatesTable.GetCometDates( body.id );
                    foreach ( CometDatesTable.Date date in bodyDates )
                    {
                        Button button = buttonsList.AddItem();
                        button.name = "Button_" + date.type.ToString();
                        button.SetDate( date.GetDate(), false );
                        button.localizedTypePath = date.GetLocalizedTypePath();
                    }
                    break;
                case Body.BodyType.Spacecraft:
                    if ( body.calc.ephemeris != null )
                    {
                        // A NaN launch date means none is known, so no launch button is added.
                        if ( System.Double.IsNaN( body.calc.ephemeris.launchDateJD ) == false )
                        {
                            Button button = buttonsList.AddItem();
                            button.name = "Button_LaunchDate";
                            button.SetDate( Date.CalcDateFromJDDate( body.calc.ephemeris.launchDateJD ), false );
                            button.localizedTypePath = "ui/bodyMenu/launchDate";
                        }
                    }
                    break;
            }

            // Translates the body labels and the new buttons, which were created with only their
            // localisation paths.
            UpdateLanguage();
        }




        /// <summary>
        /// A comet is decided by its date table alone: if the table is empty or null it returns
        /// false, without checking the current position. A spacecraft returns true only with an
        /// ephemeris and a non-NaN launch date. Otherwise it falls through to the optional
        /// current-position check.
        /// </summary>
        public bool BodyHasDates( Body body, bool allowEvenIfCurrentPositionIsOnly )
        {
            if ( body == null ) { return false; }
            switch ( body.type )
            {
                case Body.BodyType.Comet:
                    List<CometDatesTable.Date> bodyDates = CometDatesTable.GetCometDates( body.id );
                    return bodyDates != null && bodyDates.Count > 0;
                case Body.BodyType.Spacecraft:
                    if ( body.calc.ephemeris && !System.Double.IsNaN( body.calc.ephemeris.launchDateJD ) ) { return true; }
                    break;
            }

            if ( allowEvenIfCurrentPositionIsOnly == true )
            {
                if ( body.calc.IsJDAllowed( Date.JDNow() ) == true )
                {
                    return true;
                }
            }

            return false;
        }







        public void ButtonAction( Button button )
        {
            // Steps back in the history first, then changes the engine state.
            ActionClose();

            ui.engine.view.pointerEvents.Deselect();
            // A current-position button switches the date to actual time. Any other button pauses
            // time and jumps to that button's date.
            if ( button.dateIsNow == true )
            {
                ui.engine.date.SetPlayType( Date.PlayType.Actual );
            }
            else
            {
                ui.engine.date.SetPlayType( Date.PlayType.Pause );
                ui.engine.date.SetDate( button.date );
            }

            ui.engine.SearchActionFromUI( body.selfTarget );
        }





        /// <summary>
        /// Starts empty, so the first LateUpdate always triggers a translation pass.
        /// </summary>
        private string localizedLang = "";
        protected override void LateUpdate()
        {
            base.LateUpdate();

            if ( localizedLang != LocalizationManager.CurrentLanguageCode )
            {
                UpdateLanguage();
            }
        }

        private void UpdateLanguage()
        {
            localizedLang = LocalizationManager.CurrentLanguageCode;

            fieldName.text = body.GetLocalizedName();
            fieldType.text = body.GetLocalizedTypeName();

            foreach ( DrariFen.SSS3.UI.Screens.Components.BodyDates.Button button in buttonsList.items )
            {
                button.fieldType.text = LocalizationManager.GetTranslation( button.localizedTypePath );
            }
        }




    }
}
