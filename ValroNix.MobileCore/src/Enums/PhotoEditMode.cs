namespace ValroNix.MobileCore.Enums
{
    /// <summary>
    /// The drawing tool on a photo: none, free drawing with the stylus, or a dent, hail or scratch mark.
    /// </summary>
    public enum PhotoEditMode
    {
        None,
        Stylus,
        Dent,
        Hail,
        Scratch,
        // The drawing view's name for free drawing.
        Scribble = Stylus
    }
}
