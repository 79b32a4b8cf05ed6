namespace Yeti.MMedia
{
  /// <summary>
  /// Editor control for settings. DoApply and DoSetInitialValues let the host commit or reset its
  /// values.
  /// </summary>
  public interface IConfigControl
  {
    event System.EventHandler ConfigChange;

    System.Windows.Forms.Control ConfigControl { get; }

    string ControlName { get; }

    void DoSetInitialValues();
    void DoApply();
  }

  public interface IEditAudioWriterConfig:IConfigControl
  {
    AudioWriterConfig Config { get;set;}
  }

  public interface IEditFormat:IConfigControl
  {
    WaveLib.WaveFormat Format { get;set;}
  }
}
