// Stand-in for Apple's Objective-C runtime bridge (iOS platform), written for LANDELIN from the app's calls; not Xamarin's code.
using System;

namespace ObjCRuntime
{
    /// <summary>A message name, as "displayLinkWithTarget:selector:".</summary>
    public sealed class Selector : IEquatable<Selector>
    {
        public Selector(string name)
        {
            Name = name ?? throw new ArgumentNullException(nameof(name));
        }

        public string Name { get; }

        public bool Equals(Selector other) => other != null && other.Name == Name;

        public override bool Equals(object obj) => Equals(obj as Selector);

        public override int GetHashCode() => Name.GetHashCode();

        public override string ToString() => Name;
    }
}
