/*
 * Holds licence status values as settable properties. The constructor sets the strings to empty
 * text, Licensed to false, Expires to DateTime.MinValue and both result codes to -1.
 */
using System;

namespace MelriRa
{
  public class ASLicenceInfo
  {
    public string Type { get; set; }
    public bool Licensed { get; set; }
    public int ActivationState { get; set; }
    public DateTime Expires { get; set; }
    public string Key { get; set; }
    public string CustomerName { get; set; }
    public string Email { get; set; }
    public int Result { get; set; }
    public int CheckModuleResult { get; set; }

    public ASLicenceInfo()
    {
      Type = string.Empty;
      Licensed = false;
      ActivationState = 0;
      Expires = DateTime.MinValue;
      Key = string.Empty;
      CustomerName = string.Empty;
      Email = string.Empty;
      Result = -1;
      CheckModuleResult = -1;
    }
  }
}
