/*
 * Builds the list of parameter rows for one celestial body from pooled Row items. SetTarget clears
 * the list, resolves the body from the target, and appends a row only for each value that exists,
 * in a fixed order: size and mass, mean distance, periods, gravity, then temperatures. Each row
 * gets a copy of the target, its type and its value through AddRow, and a final UpdateLanguage
 * fills all texts at once. After that, each row refreshes itself when the language or the units
 * change.
 */
using kleberswf.pooler;
using DrariFen.DeepSpace;
using DrariFen.UI;
using UnityEngine;

namespace DrariFen.SSS3.UI.Screens.Components.SceneView.PlanetMenuAddons.EncyclopediaBodyParams
{
    public class Table : ItemsListInstancer<Row>
    {
        Element.Target target = new Element.Target();

        //##################################

        protected override string poolItemName
        {
            get
            {
                // The pool name from which AddItem takes Row instances.
                return "PoolRow";
            }
        }

        //##################################

        public void SetTarget(Element.Target _target, View.ElementsCategorized elements)
        {
            // The same target keeps the rows as they are; any other target rebuilds the whole
            // list.
            if (target.EqualsCountingWithCreatedGroupChild(_target))
            {
                return;
            }
            target.CopyFrom(_target);
            target.ConvertElementToElementGroupIfPossible();
            // Cleared before the checks below, so a target with no element or no body leaves an
            // empty table.
            ClearItems();

            //#################################

            Element element = target.GetElementOrCreateGroupKeyElement();
            if (element == null)
            {
                return;
            }

            Body body = element.body;
            if (body == null)
            {
                return;
            }

            //#################################

            if (body.calc != null && body.calc.radiusEqatorial.size > 0)
            {
                // The diameter is twice the equatorial radius. The row is skipped when no calc
                // data exists or the radius is not positive.
                MDist distEquatorialDiameter = new MDist(body.calc.radiusEqatorial);
                distEquatorialDiameter.size *= 2;
                AddRow(Row.ValueType.EquatorialDiameter, distEquatorialDiameter);
            }
            AddRow<BodyMetricsTable.Params.Mass>(body, Row.ValueType.Mass);

            //#################################

            MDist meanOrbitDistance = new MDist();
            // Which distance is shown depends on the type: bodies that orbit the sun get their
            // mean distance from the sun, moons get it from their planet, and stars get their
            // distance to the Milky Way's centre. Other types get no distance row.
            switch (body.type)
            {
                case Body.BodyType.Planet:
                case Body.BodyType.Dwarf:
                case Body.BodyType.Comet:
                    if (!(body.calc == null) && !(body.calc.elliptic == null))
                    {
                        Calculations.CalculateMeanOrbitalDistance(body.calc, ref meanOrbitDistance);
                        AddRow(Row.ValueType.MeanDistanceFromSun, meanOrbitDistance);
                    }
                    break;
                case Body.BodyType.Moon:
                    if (!(body.calc == null) && !(body.calc.elliptic == null))
                    {
                        Calculations.CalculateMeanOrbitalDistance(body.calc, ref meanOrbitDistance);
                        AddRow(Row.ValueType.MeanDistanceFromPlanet, meanOrbitDistance);
                    }
                    break;
                case Body.BodyType.Star:
                    MSpace tmpDist = new MSpace();
                    Quaternion tmpRot = Quaternion.identity;
                    // Needs a non-null elements with a milkyWay; only the position result is used,
                    // and the rotation is discarded.
                    body.FindRelativePositionAndRotationOfElement(elements.milkyWay.selfTarget, ref tmpDist, ref tmpRot);
                    meanOrbitDistance.CopyFrom(tmpDist);
                    AddRow(Row.ValueType.GalacticCenterDistance, meanOrbitDistance);
                    break;
            }

            //#################################

            if (body.calc != null && body.calc.rotationPeriod != 0)
            {
                // A rotation period of exactly zero means no row; the calc value is taken to be in
                // days.
                AddRow(Row.ValueType.RotationPeriod, new Metrics.Time((float)body.calc.rotationPeriod, Metrics.Time.MType.Days));
            }
            if (body.calc != null && body.calc.elliptic != null && body.calc.elliptic.orbitalPeriod != 0)
            {
                // The orbital period is multiplied by 365.25 before it is stored as days, so it is
                // treated as a value in years. Planets, dwarfs and comets label it as the solar
                // orbit, and other types as a plain orbital period.
                AddRow((body.type == Body.BodyType.Planet || body.type == Body.BodyType.Dwarf || body.type == Body.BodyType.Comet) ?
                    Row.ValueType.SolarOrbitPeriod : Row.ValueType.OrbitalPeriod, new Metrics.Time(body.calc.elliptic.orbitalPeriod * 365.25f, Metrics.Time.MType.Days));
            }
            if (body.type == Body.BodyType.Star)
            {
                // Stars also get their galactic orbit period from the metrics table; like every
                // generic AddRow, it is skipped when the table has no value.
                AddRow<BodyMetricsTable.Params.OrbitalPeriod>(body, Row.ValueType.GalacticOrbitPeriod);
            }

            //#################################

            AddRow<BodyMetricsTable.Params.SurfaceGravity>(body, Row.ValueType.SurfaceGravity);

            AddRow<BodyMetricsTable.Params.SurfaceTemperature>(body, Row.ValueType.SurfaceTemperature);
            AddRow<BodyMetricsTable.Params.SurfaceTemperatureSummer>(body, Row.ValueType.SurfaceTemperatureSummer);
            AddRow<BodyMetricsTable.Params.SurfaceTemperatureWinter>(body, Row.ValueType.SurfaceTemperatureWinter);
            AddRow<BodyMetricsTable.Params.SurfaceTemperatureDay>(body, Row.ValueType.SurfaceTemperatureDay);
            AddRow<BodyMetricsTable.Params.SurfaceTemperatureNight>(body, Row.ValueType.SurfaceTemperatureNight);

            // Rows from the pool were cleared, so their texts stay empty until this call;
            // LateUpdate would fill them only a frame later.
            UpdateLanguage();
        }
        Row AddRow(Row.ValueType valueType, Metrics value)
        {
            Row row = AddItem();
            // Clearing before valueType is set also resets the cached title path, so a reused row
            // resolves the title for its new type.
            row.Clear();
            row.target.CopyFrom(target);
            row.valueType = valueType;
            row.value = value;
            // Rows are shaded by the parity of items.Count right after this item was added, which
            // gives alternating stripes.
            row.bg.SetActive(items.Count % 2 == 1);
            return row;
        }
        Row AddRow<T>(Body body, Row.ValueType valueType) where T : Metrics
        {
            // Returns null with no row added when the body has no value of type T.
            Metrics param = BodyMetricsTable.GetBodyParam<T>(body);
            if (param == null)
            {
                return null;
            }
            return AddRow(valueType, param);
        }

        //##################################

        void UpdateLanguage()
        {
            foreach (var item in items)
            {
                item.UpdateLanguage();
            }
        }
    }
}
