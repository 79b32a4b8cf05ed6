namespace Yeti.Sys
{
  public enum BeepType
  {
    /// <summary>
    /// -1 is a plain beep, and the other values match the MessageBeep sound flags.
    /// </summary>
    SimpleBeep = -1,
    SystemAsterisk = 0x00000040,
    SystemExclamation = 0x00000030,
    SystemHand = 0x00000010,
    SystemQuestion = 0x00000020, 
    SystemDefault = 0x00000000
  }
}
