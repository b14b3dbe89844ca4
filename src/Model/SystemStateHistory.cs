/*
 * Pairs a sequence of state history entries with a separately set total count.
 */
namespace NationalInstruments.Skyline.SystemsStateManager.Model
{
   using System.Collections.Generic;

   public class SystemStateHistory
   {
      public int TotalCount { get; set; }

      public IEnumerable<SystemStateHistoryEntry> Entries { get; set; }
   }
}
