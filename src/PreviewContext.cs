/*
 * Looks up the size set for a preview type in the injected settings' PreviewSizes map, and falls
 * back to a fixed 300 when that type has no entry.
 */
using System.Collections.Generic;
using Sydalin.DAM.Core.Enums;
using Sydalin.DAM.Core.Settings;
using Unity;

namespace Sydalin.DAM.Core
{
    /// <summary>
    /// Contains preview settings. Provides preview size by preview type.
    /// </summary>
    public class PreviewContext
    {
        private readonly IDAMSettings _damSettings;

        #region .ctors

        [InjectionConstructor]
        public PreviewContext(IDAMSettings damSettings)
        {
            _damSettings = damSettings;
        }

        #endregion

        public int GetPreviewSize(PreviewSizeEnum previewSize)
        {
            IDictionary<PreviewSizeEnum, int> originalDictionary = _damSettings.PreviewSizes.Original;
            // With the default map, Medium gives 600, while a type left out of a loaded file gives
            // 300.
            return !originalDictionary.ContainsKey(previewSize)
                ? 300
                : originalDictionary[previewSize];
        }
    }
}
