using System;

namespace MiraTec.ResourceHandler.PubDistrib.Stats
{
    /// <summary>
    /// Data holder for one analytics hit. The nullable longs let an unset event or timing value
    /// stay null instead of 0.
    /// </summary>
    class StatsVO
    {
      public String hitType {get;set;}
      public String eventCategory {get;set;}
      public String eventAction {get;set;}
      public String eventLabel { get;set;}
      public long? eventValue {get;set;}
      public String timingCategory {get;set;}
      public String timingVar {get;set;}
      public String timingLabel { get;set;}
      public long? timingValue { get; set;}
      public String dimension1 {get;set;}
      public String dimension2 { get; set; }
      public String dimension3 { get; set; }
      public String dimension4 { get; set; }
      public String dimension5 { get; set; }
      public String dimension6 { get; set; }
      public String dimension7 { get; set; }
      public String dimension8 { get; set; }
      public String dimension9 { get; set; }
      public String dimension10 { get; set; }
    }
}
