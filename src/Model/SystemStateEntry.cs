namespace NationalInstruments.Skyline.SystemsStateManager.Model
{
   using System;
   using System.Collections.Generic;
   using static NationalInstruments.Skyline.SystemsStateManager.Core.DataTypes;

   /// <summary>
   /// Describes a systems state.
   /// </summary>
   public class SystemStateEntry : ICloneable, IEquatable<SystemStateEntry>
   {
      /// <summary>
      /// Both timestamps are kept truncated to whole milliseconds by their setters.
      /// </summary>
      private DateTime _createdTimestamp;
      private DateTime _lastUpdatedTimestamp;

      public string Id { get; set; }

      public string Name { get; set; }

      public string FileName { get; set; }

      public string Description { get; set; }

      public StateDistribution Distribution { get; set; }

      public StateArchitecture Architecture { get; set; }

      public DateTime CreatedTimestamp
      {
         get
         {
            return _createdTimestamp;
         }
         set
         {
            // This clears the sub-millisecond ticks; for example, ticks 10,001,234,567 become
            // 10,001,230,000. Kind is kept, and the stored value can round-trip through
            // millisecond-precision storage.
            _createdTimestamp = value.AddTicks(-(value.Ticks % TimeSpan.TicksPerMillisecond));
         }
      }

      public DateTime LastUpdatedTimestamp
      {
         get
         {
            return _lastUpdatedTimestamp;
         }
         set
         {
            _lastUpdatedTimestamp = value.AddTicks(-(value.Ticks % TimeSpan.TicksPerMillisecond));
         }
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="SystemStateEntry"/> class.
      /// </summary>
      public SystemStateEntry(string id, string name, string fileName, string description, StateDistribution distribution, StateArchitecture architecture)
      {
         Id = id;
         Name = name;
         FileName = fileName;
         Description = description;
         Distribution = distribution;
         Architecture = architecture;
         // Both timestamps are set from one truncated local-time value, so a new entry starts with
         // identical created and updated times.
         this.CreatedTimestamp = DateTime.Now;
         this.LastUpdatedTimestamp = this.CreatedTimestamp;
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="SystemStateEntry"/> class.
      /// </summary>
      protected SystemStateEntry(SystemStateEntry state)
      {
         this.Id = state.Id;
         this.Name = state.Name;
         this.FileName = state.FileName;
         this.Description = state.Description;
         this.Distribution = state.Distribution;
         this.Architecture = state.Architecture;
         // The copied values are already truncated, so the setters leave them unchanged.
         this.CreatedTimestamp = state.CreatedTimestamp;
         this.LastUpdatedTimestamp = state.LastUpdatedTimestamp;
      }

      /// <summary>
      /// Indicates whether this instance and a specified object are equal.
      /// </summary>
      public override bool Equals(object obj)
      {
         return this.Equals(obj as SystemStateEntry);
      }

      /// <summary>
      /// Indicates whether this instance and a specified object are equal.
      /// </summary>
      public bool Equals(SystemStateEntry other)
      {
         // Equality ignores Id and both timestamps, so entries with different ids can compare
         // equal.
         return other != null
             && this.Name == other.Name
             && this.FileName == other.FileName
             && this.Description == other.Description
             && this.Distribution == other.Distribution
             && this.Architecture == other.Architecture;
      }

      /// <summary>
      /// serves as a hash function for a particular type.
      /// </summary>
      public override int GetHashCode()
      {
         var hashCode = 1627180606;
         // The hash uses the same fields as Equals, so equal entries always hash alike.
         hashCode = (hashCode * -1521134295) + EqualityComparer<string>.Default.GetHashCode(Name);
         hashCode = (hashCode * -1521134295) + EqualityComparer<string>.Default.GetHashCode(FileName);
         hashCode = (hashCode * -1521134295) + EqualityComparer<string>.Default.GetHashCode(Description);
         hashCode = (hashCode * -1521134295) + Distribution.GetHashCode();
         hashCode = (hashCode * -1521134295) + Architecture.GetHashCode();
         return hashCode;
      }

      /// <summary>
      /// Creates a new object that is a copy of the current instance.
      /// </summary>
      public object Clone()
      {
         // This is a shallow copy of the entry's scalar fields; a derived instance is cloned as
         // the base type.
         return new SystemStateEntry(this);
      }
   }
}
