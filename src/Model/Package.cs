namespace NationalInstruments.Skyline.SystemsStateManager.Model
{
   using System.Collections.Generic;
   using System.ComponentModel;

   /// <summary>
   /// Define a system state package.
   /// </summary>
   public class Package
   {
      /// <summary>
      /// Gets or sets the package name.
      /// </summary>
      [DisplayName("name")]
      public string Name
      {
         get;
         set;
      }

      /// <summary>
      /// Gets or sets the package version.
      /// </summary>
      [DisplayName("version")]
      public string Version
      {
         get;
         set;
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="Package"/> class.
      /// </summary>
      public Package(string packageName, string packageVersion)
      {
         Name = packageName;
         Version = packageVersion;
      }

      /// <summary>
      /// Determines whether the specified object is equal to the current object.
      /// </summary>
      /// <param name="other">The package to compare to</param>
      /// <returns>True if the specified object is equal to the current object;
      /// otherwise, false.</returns>
      public bool Equals(Package other)
      {
         // A null other, or a non-Package passed through Equals(object), is never equal.
         if (other == null)
         {
            return false;
         }

         // Name and Version are compared by ordinal string equality, so case differences make
         // packages unequal.
         return object.Equals(Name, other.Name) && object.Equals(Version, other.Version);
      }

      /// <summary>
      /// Determines whether the specified object is equal to the current object.
      /// </summary>
      /// <param name="obj">The <see cref="Package"/> object to compare to the
      /// current object.</param>
      /// <returns>True if the specified object is equal to the current object;
      /// otherwise, false.</returns>
      public override bool Equals(object obj)
      {
         return Equals(obj as Package);
      }

      /// <summary>
      /// Calculate a hash code for the given object based on its name and version.
      /// </summary>
      /// <returns>Hash code for the <see cref="Package"/> object.</returns>
      public override int GetHashCode()
      {
         // The hash uses the same fields as Equals, so equal packages always produce the same hash
         // code.
         var hashCode = 2112831277;
         hashCode = (hashCode * -1521134295) + EqualityComparer<string>.Default.GetHashCode(Name);
         hashCode = (hashCode * -1521134295) + EqualityComparer<string>.Default.GetHashCode(Version);
         return hashCode;
      }
   }
}
