namespace SE
{
    // defaults of the body models: the LODs that the code sets on them by hand
    public static class BodyModelDefaults
    {
        public static class BodyModelLOD
        {
            // a body rendered into a UI image (RenderBodyStage) is seen at least 256 pixels large: the LOD that size gets on screen
            public const int RENDER_MODEL = 5;
        }
    }
}
