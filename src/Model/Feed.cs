namespace NationalInstruments.Skyline.SystemsStateManager.Model
{
   using System.Collections.Generic;
   using System.ComponentModel;

   /// <summary>
   /// Define a system state feed.
   /// </summary>
   public class Feed
   {
      /// <summary>
      /// Gets or sets the feed name.
      /// </summary>
      [DisplayName("name")]
      public string Name
      {
         get;
         set;
      }

      /// <summary>
      /// Gets or sets the feed URI.
      /// </summary>
      [DisplayName("uri")]
      public string Uri
      {
         get;
         set;
      }

      /// <summary>
      /// Gets or sets a value indicating whether this feed is compressed or not.
      /// </summary>
      [DisplayName("compressed")]
      public bool Compressed
      {
         get;
         set;
      }

      /// <summary>
      /// Gets or sets the enabled flag for this feed.
      /// </summary>
      [DisplayName("enabled")]
      public bool Enabled
      {
         // Defaults to true, so a feed built with the parameterless constructor is enabled unless
         // Enabled is set afterwards.
         get;
         set;
      } = true;

      /// <summary>
      /// Initializes a new instance of the <see cref="Feed"/> class.
      /// </summary>
      /// <param name="feedName">Name of the feed.</param>
      /// <param name="feedUri">The feed URI.</param>
      /// <param name="enabled">If the feed is enabled or not.</param>
      /// <param name="compressed">Whether the feed is compressed or not.</param>
      public Feed(string feedName, string feedUri, bool enabled, bool compressed)
      {
         Name = feedName;
         Uri = feedUri;
         Enabled = enabled;
         Compressed = compressed;
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="Feed"/> class.
      /// </summary>
      public Feed()
      {
      }

      /// <summary>
      /// Determines whether the specified object is equal to the current object.
      /// </summary>
      /// <param name="other">The <see cref="Feed"/> object to compare to the
      /// current object.</param>
      /// <returns>True if the specified object is equal to the current object;
      /// otherwise, false.</returns>
      public bool Equals(Feed other)
      {
         // A null other, or a non-Feed passed through Equals(object), is never equal.
         if (other == null)
         {
            return false;
         }

         // Equality uses only Name and Uri, so feeds that differ only in Enabled or Compressed
         // compare equal.
         return object.Equals(Name, other.Name)
                && object.Equals(Uri, other.Uri);
      }

      /// <summary>
      /// Determines whether the specified object is equal to the current object.
      /// </summary>
      /// <param name="obj">The <see cref="Feed"/> object to compare to the
      /// current object.</param>
      /// <returns>True if the specified object is equal to the current object;
      /// otherwise, false.</returns>
      public override bool Equals(object obj)
      {
         return Equals(obj as Feed);
      }

      /// <summary>
      /// Calculate a hash code for the given object based on its name and uri.
      /// </summary>
      /// <returns>Hash code for the <see cref="Feed"/> object.</returns>
      public override int GetHashCode()
      {
         // The hash uses the same fields as Equals, so equal feeds always produce the same hash
         // code.
         var hashCode = 1279289289;
         // Multiplication is unchecked and wraps on overflow by default; a null Name or Uri hashes
         // to 0 through the default comparer.
         hashCode = (hashCode * -1521134295) + EqualityComparer<string>.Default.GetHashCode(Name);
         hashCode = (hashCode * -1521134295) + EqualityComparer<string>.Default.GetHashCode(Uri);
         return hashCode;
      }
   }
}
