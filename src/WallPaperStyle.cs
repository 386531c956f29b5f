namespace LorneLin {
    /// <summary>
    /// How a desktop's wallpaper covers the screen.
    /// </summary>
    public enum WallPaperStyle {
        Center,
        Tile,
        Stretch
    }
}
