using System;
using System.Runtime.InteropServices;


namespace Yeti.Lame
{
  /// <summary>
  /// Sequential layout for passing to native code, so field order and types must stay as they are.
  /// </summary>
  [Serializable, StructLayout(LayoutKind.Sequential, Pack = 0, CharSet = CharSet.Ansi)]
  public struct MP3
  {
    public UInt32 dwSampleRate;      /* input: samples per second*/
    public Byte byMode;           /* input: use MpegMode enum*/
    public UInt16 wBitrate;         /* input: bitrate in kbps*/
    /* Private options */
    public Int32 bPrivate;          /* whether to use Private Options*/
    public Int32 bCRC;              /* whether to include CRC*/
    public Int32 bCopyright;        /* whether to mark as copyright*/
    public Int32 bOriginal;         /* whether to mark as original*/
  }

  /// <summary>
  /// Same layout rules as MP3, so field order and types must stay as they are.
  /// </summary>
  [Serializable, StructLayout(LayoutKind.Sequential, Pack = 0, CharSet = CharSet.Ansi)]
  public struct ACC
  {
    public UInt32 dwSampleRate;		/* Sample rate */
    public Byte byMode;				/* Use MpegModes enum */
    public UInt16 wBitrate;				/* bitrate */
    public Byte byEncodingMethod;
  }

  /// <summary>
  /// The enum is uint, yet the structs store the mode in a single byte through byMode.
  /// </summary>
  public enum MpegMode : uint
  {
    STEREO = 0,
    JOINT_STEREO = 1,
    DUAL_CHANNEL = 2, 
    MONO = 3,       
    NOT_SET = 4,    
    MAX_INDICATOR = 5
  };

  public enum VBRMETHOD
  {
    VBR_METHOD_NONE = -1,
    VBR_METHOD_DEFAULT = 0,
    VBR_METHOD_OLD = 1,
    VBR_METHOD_NEW = 2,
    VBR_METHOD_MTRH = 3,
    VBR_METHOD_ABR = 4
  }
}
