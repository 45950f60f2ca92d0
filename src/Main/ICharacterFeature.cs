namespace Main
{
    /// <summary>
    /// Shows or hides the character's feature part.
    /// </summary>
    public interface ICharacterFeature
    {
        void SetVisibleFeature(bool visible);
    }
}
