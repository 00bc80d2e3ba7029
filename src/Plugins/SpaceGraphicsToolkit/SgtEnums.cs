/// <summary>
/// Layout, force, output-mode and render-queue options used to configure space graphics components.
/// </summary>
public enum SgtBeltLayoutType
{
    Grid = 0,
    Custom = 1,
}

public enum SgtForceType
{
    AddForce = 0,
    AddForceAtPosition = 1,
}

public enum SgtOutputMode
{
    Linear = 0,
    Logarithmic = 1,
}

/// <summary>
/// These numbers match Unity's built-in render queue values.
/// </summary>
public enum SgtRenderQueue
{
    Background = 1000,
    Geometry = 2000,
    AlphaTest = 2450,
    Transparent = 3000,
    Overlay = 4000,
}

public enum SgtStarfieldLayoutType
{
    Grid = 0,
    Custom = 1,
}
