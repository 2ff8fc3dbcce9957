namespace ASP
{
    /// <summary>
    /// Compile-time counterpart of the class ASP.NET generates from Global.asax
    /// (Inherits="MelriRa.GlobalClass"); the pages use it as the type of their ApplicationInstance property.
    /// </summary>
    public class global_asax : MelriRa.GlobalClass
    {
    }
}
