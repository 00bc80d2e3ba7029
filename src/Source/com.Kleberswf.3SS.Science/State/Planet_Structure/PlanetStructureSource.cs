/*
 * Builds a static table that gives the Sun, the eight planets and the Moon each an ordered array
 * of structure layers. Each layer has a texture kind and a thickness in km. A second pass gives
 * every layer the cumulative fraction of its body's total thickness, so index 0 gets the smallest
 * ratio and the last layer gets 1. Init reads its keys from Control.A.solarSystem, so it needs
 * those bodies to exist first. Each call replaces the whole dictionary with a new one.
 */
using System.Collections.Generic;
using UnityEngine;
using DrariFen;

public class PlanetStructureSource
{
    /// <summary>
    /// Null until Init runs. After that it is keyed by the SolarBody references taken from
    /// Control.A.solarSystem.
    /// </summary>
    public static Dictionary<SolarBody, PlanetStructureLayer[]> Layers;

    public static void Init()
    {
        // A fresh dictionary means a repeated Init does not throw on the duplicate keys that Add
        // would otherwise reject.
        Layers = new Dictionary<SolarBody, PlanetStructureLayer[]>();

        SolarBody _sun = Control.A.solarSystem.Sun;
        // Dictionary.Add throws ArgumentException if two of these properties ever return the same
        // SolarBody reference.
        Layers.Add(_sun, new PlanetStructureLayer[] {
            new PlanetStructureLayer(
                PlanetStructureLayer.TextureType.IronSolid,
                150000),
            new PlanetStructureLayer(
                PlanetStructureLayer.TextureType.Radiance,
                340000),
            new PlanetStructureLayer(
                PlanetStructureLayer.TextureType.Radiance,
                200000)
        });

        SolarBody _mercury = Control.A.solarSystem.Mercury;
        Layers.Add(_mercury, new PlanetStructureLayer[] {
            new PlanetStructureLayer(
                PlanetStructureLayer.TextureType.IronSolid,
                1800),
            new PlanetStructureLayer(
                PlanetStructureLayer.TextureType.RockSolid,
                550),
            new PlanetStructureLayer(
                PlanetStructureLayer.TextureType.RockSolid,
                100)
        });

        SolarBody _venus = Control.A.solarSystem.Venus;
        Layers.Add(_venus, new PlanetStructureLayer[] {
            new PlanetStructureLayer(
                PlanetStructureLayer.TextureType.IronHeatMolten,
                3000),
            new PlanetStructureLayer(
                PlanetStructureLayer.TextureType.RockSolid,
                3000),
            new PlanetStructureLayer(
                PlanetStructureLayer.TextureType.RockSolid,
                30)
        });

        // Earth's thicknesses sum to 1220+2180+2890+37 = 6327 km, so the ratio pass gives about
        // 0.193, 0.537, 0.994 and 1.
        SolarBody _earth = Control.A.solarSystem.Earth;
        Layers.Add(_earth, new PlanetStructureLayer[] {
            new PlanetStructureLayer(
                PlanetStructureLayer.TextureType.IronHeatSolid,
                1220),
            new PlanetStructureLayer(
                PlanetStructureLayer.TextureType.IronHeatMolten,
                2180),
            new PlanetStructureLayer(
                PlanetStructureLayer.TextureType.RockSolid,
                2890),
            new PlanetStructureLayer(
                PlanetStructureLayer.TextureType.RockSolid,
                37)
        });

        SolarBody _mars = Control.A.solarSystem.Mars;
        Layers.Add(_mars, new PlanetStructureLayer[] {
            new PlanetStructureLayer(
                PlanetStructureLayer.TextureType.IronSolid,
                1650),
            new PlanetStructureLayer(
                PlanetStructureLayer.TextureType.RockSolid,
                1700),
            new PlanetStructureLayer(
                PlanetStructureLayer.TextureType.RockSolid,
                50)
        });

        SolarBody _jupiter = Control.A.solarSystem.Jupiter;
        Layers.Add(_jupiter, new PlanetStructureLayer[] {
            new PlanetStructureLayer(
                PlanetStructureLayer.TextureType.RockDense,
                17000),
            new PlanetStructureLayer(
                PlanetStructureLayer.TextureType.Metal,
                46000),
            new PlanetStructureLayer(
                PlanetStructureLayer.TextureType.Gas,
                14000)
        });

        SolarBody _saturn = Control.A.solarSystem.Saturn;
        Layers.Add(_saturn, new PlanetStructureLayer[] {
            new PlanetStructureLayer(
                PlanetStructureLayer.TextureType.RockDense,
                17000),
            new PlanetStructureLayer(
                PlanetStructureLayer.TextureType.Metal,
                15000),
            new PlanetStructureLayer(
                PlanetStructureLayer.TextureType.Gas,
                25000)
        });

        SolarBody _uranus = Control.A.solarSystem.Uranus;
        Layers.Add(_uranus, new PlanetStructureLayer[] {
            new PlanetStructureLayer(
                PlanetStructureLayer.TextureType.RockDense,
                17000),
            new PlanetStructureLayer(
                PlanetStructureLayer.TextureType.Ice,
                17000),
            new PlanetStructureLayer(
                PlanetStructureLayer.TextureType.Gas,
                10000)
        });

        SolarBody _neptune = Control.A.solarSystem.Neptune;
        Layers.Add(_neptune, new PlanetStructureLayer[] {
            new PlanetStructureLayer(
                PlanetStructureLayer.TextureType.RockDense,
                17000),
            new PlanetStructureLayer(
                PlanetStructureLayer.TextureType.Ice,
                14000),
            new PlanetStructureLayer(
                PlanetStructureLayer.TextureType.Gas,
                7200)
        });

        // The Moon has five layers that sum to 240+90+150+1205+52 = 1737 km. Its first layer ends
        // at 240/1737 ≈ 0.138.
        SolarBody _moon = Control.A.solarSystem.Moon;
        Layers.Add(_moon, new PlanetStructureLayer[] {
            new PlanetStructureLayer(
                PlanetStructureLayer.TextureType.IronHeatSolid,
                240),
            new PlanetStructureLayer(
                PlanetStructureLayer.TextureType.IronHeatMolten,
                90),
            new PlanetStructureLayer(
                PlanetStructureLayer.TextureType.RockMolten,
                150),
            new PlanetStructureLayer(
                PlanetStructureLayer.TextureType.RockSolid,
                1205),
            new PlanetStructureLayer(
                PlanetStructureLayer.TextureType.RockSolid,
                52)
        });

        // This runs after every body has been added. It changes only fields of the layer objects,
        // not the dictionary, so enumerating Keys here does not throw.
        foreach (SolarBody _key in Layers.Keys)
        {
            var _layers = Layers[_key];

            // If a body's weights summed to zero, every ratio below would be NaN.
            float _weightSum = 0;
            foreach (var _layer in _layers)
                _weightSum += _layer.weightKm;

            float _weightAccumulator = 0;

            foreach (var _layer in _layers)
            {
                _weightAccumulator += _layer.weightKm;
                // Running fraction of the total: for Mercury (1800, 550, 100; sum 2450) this gives
                // 0.735, then 2350/2450 ≈ 0.959, then 1.
                _layer.radiusRatio = _weightAccumulator / _weightSum;
            }
        }
    }


}

/// <summary>
/// A mutable layer record. radiusRatio stays 0 until PlanetStructureSource.Init fills it.
/// </summary>
public class PlanetStructureLayer
{
    public PlanetStructureLayer(TextureType _textureType, float _weightKm)
    {
        textureType = _textureType;
        weightKm = _weightKm;
    }

    public TextureType textureType;
    /// <summary>
    /// The layer's thickness in km. It is used only relative to the other layers of the same body.
    /// </summary>
    public float weightKm;
    public float radiusRatio;

    /// <summary>
    /// The declaration order fixes the integer value of each kind, starting with Radiance = 0.
    /// </summary>
    public enum TextureType
    {
        Radiance,
        IronHeatSolid,
        IronHeatMolten,
        IronSolid,
        RockMolten,
        RockSolid,
        RockDense,
        Metal,
        Gas,
        Ice
    }
}
