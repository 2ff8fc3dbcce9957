namespace MKLanguageCollection
{
    /// <summary>
    /// Text ids of the language file for messages of the web framework.
    /// </summary>
    public enum mltexts
    {
        webnetfwk_nosecureconnection = 448
    }
}
