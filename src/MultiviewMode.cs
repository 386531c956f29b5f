namespace LorneLin {
    /// <summary>
    /// What the MultiviewForm shows of each desktop: its windows' thumbnails, its last
    /// screenshot, or its windows' thumbnails tiled.
    /// </summary>
    public enum MultiviewMode {
        Live,
        Snap,
        Arranged
    }
}
