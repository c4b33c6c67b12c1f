using System.Runtime.CompilerServices;

namespace CourseEngine.Core
{
    public partial class AppGlobal
    {
        /// <summary>
        /// Stored in preferences under the key "AutoAdvance" and read as false until first set.
        /// Renaming the key loses every saved value.
        /// </summary>
        static readonly SettingValue<bool> AutoAdvanceValue = new SettingValue<bool>("AutoAdvance", false);

        /// <summary>
        /// Audio goes on by itself from one unit to the next (the audio lists then replace the player rather than push it)
        /// </summary>
        public static bool AutoAdvance {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => AutoAdvanceValue.Value;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => AutoAdvanceValue.Value = value;
        }
    }
}
