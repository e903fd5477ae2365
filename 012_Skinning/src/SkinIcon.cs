namespace Skinning
{
    /// <summary>
    /// The message icons of the skin; each name is the key of its image in the configuration.
    /// </summary>
    public class SkinIcon
    {
        public enum Icons
        {
            Information,
            Warning,
            Error,
            Question,
            Ok
        }
    }
}
