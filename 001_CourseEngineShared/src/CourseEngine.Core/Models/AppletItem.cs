/*
 * Holds the display and runtime data for one applet entry: identity, title, icon, version numbers,
 * feature flags, open options, navigation text and a lifecycle state. Values sit in private fields
 * behind accessors, and the class is declared partial. Start, Stop, Pause and Resume are virtual
 * hooks with empty bodies, meant to be overridden.
 */
namespace CourseEngine.Core.Models
{
    using System;
    using System.Collections.Generic;

    using System.Runtime.CompilerServices;

    public partial class AppletItem
    {
        /// <summary>
        /// The constructor creates this as an empty dictionary, so a new item never starts with
        /// null options. The OpenOptions setter swaps in a whole new dictionary rather than
        /// merging, and it accepts null.
        /// </summary>
        private Dictionary<string, object> _openOptions ;

        private string _id = null;
        private string _title = null;
        private string _icon = null;
        private bool _internal;
        private int _version = 0;
        private bool _hasPreview;
        private bool _usesCompass;
        private bool _usesLocation;
        private bool _hasResources;
        private int _resourceVersion = 0;
        /// <summary>
        /// A new item reports Running as soon as it is constructed, before Start is called.
        /// </summary>
        private AppletStateType _state = AppletStateType.Running;

        public Dictionary<string, object> OpenOptions { [MethodImpl(MethodImplOptions.NoInlining)] set { _openOptions = value; } }
        public string ID { [MethodImpl(MethodImplOptions.NoInlining)] get { return _id; } [MethodImpl(MethodImplOptions.NoInlining)] set { _id = value; } }
        public string Title { [MethodImpl(MethodImplOptions.NoInlining)] get { return _title; } [MethodImpl(MethodImplOptions.NoInlining)] set { _title = value; } }
        public string Icon { [MethodImpl(MethodImplOptions.NoInlining)] set { _icon = value; } }
        public bool Internal { [MethodImpl(MethodImplOptions.NoInlining)] set { _internal = value; } }
        public int Version { [MethodImpl(MethodImplOptions.NoInlining)] get { return _version; } [MethodImpl(MethodImplOptions.NoInlining)] set { _version = value; } }
        public bool HasPreview { [MethodImpl(MethodImplOptions.NoInlining)] set { _hasPreview = value; } }
        public int ResourceVersion { [MethodImpl(MethodImplOptions.NoInlining)] set { _resourceVersion = value; } }
        public bool HasResources { [MethodImpl(MethodImplOptions.NoInlining)] set { _hasResources = value; } }
        public bool UsesCompass { [MethodImpl(MethodImplOptions.NoInlining)] set { _usesCompass = value; } }
        public bool UsesLocation { [MethodImpl(MethodImplOptions.NoInlining)] set { _usesLocation = value; } }
        public AppletStateType AppletState  { [MethodImpl(MethodImplOptions.NoInlining)] get { return _state; } [MethodImpl(MethodImplOptions.NoInlining)] set { _state = value; } }

        /// <summary>
        /// Id is a read-only alias over the same _id field as ID, so assigning ID is the only way
        /// to change what Id returns.
        /// </summary>
        public string Id => _id;
        /// <summary>
        /// Description, ImgSrc and NavTo are plain auto-properties that start as null.
        /// </summary>
        public string Description { get; set; }
        public string ImgSrc { get; set; }
        public string NavTo { get; set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AppletItem()
        {
            _openOptions = new Dictionary<string, object>();
        }

        /// <summary>
        /// Start, Stop, Pause and Resume do nothing here, and none of them touches AppletState. A
        /// derived class that overrides them must update the state itself.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void Start()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void Stop()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void Pause()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void Resume()
        {
        }
    }
}
