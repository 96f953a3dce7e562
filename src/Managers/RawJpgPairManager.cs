/*
 * Holds the RAW+JPG pair display option, backed by saved settings, and widens a selection with
 * partner images. Changing the option saves it and pushes a change event through the pair event
 * group. The selection methods deduplicate through a HashSet and treat null input as empty.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Infrastructure.Interfaces;
using Sydalin.DAM.Core.Interfaces.Managers;
using Sydalin.DAM.Core.Models;
using Sydalin.DAM.Core.Mediators;
using Sydalin.DAM.Core.Settings;
using Sydalin.DAM.Infrastructure.Enums;

namespace Sydalin.DAM.Core.Managers
{
    public class RawJpgPairManager : IRawJpgPairManager
    {
        private readonly RawJpgPairEventsGroup _rawJpgPairEvents;
        /// <summary>
        /// This holds the last value read from or written to settings. The setter compares against
        /// it to decide whether anything changed.
        /// </summary>
        private RawJpgPairDisplayOptions _currentOption;

        public RawJpgPairManager(IEventMediatorContainer eventMediatorContainer)
        {
            _rawJpgPairEvents = eventMediatorContainer.GetEvents<RawJpgPairEventsGroup>();
        }

        public RawJpgPairDisplayOptions RawJpgPairDisplayOption
        {
            get
            {
                // Every read reloads the value from settings, so changes made elsewhere show up
                // here.
                _currentOption = SettingsProvider.DAMSettings.SelectedRawJpgPairDisplayOption;
                return _currentOption;
            }
            set
            {
                if (_currentOption != value)
                {
                    _currentOption = value;
                    SettingsProvider.DAMSettings.SelectedRawJpgPairDisplayOption = value;
                    RaiseRawJpgPairDisplayOptionChanged(value);
                }
            }
        }

        public List<IDAMImageModel> GetMultiSelectedWithHiddenPairs(IEnumerable<IDAMImageModel> multiSelectedModels)
        {
            HashSet<IDAMImageModel> selected = new HashSet<IDAMImageModel>(multiSelectedModels ?? Enumerable.Empty<IDAMImageModel>());

            var displayOption = RawJpgPairDisplayOption;
            // When Everything is shown, no partner is hidden, so the deduplicated selection is
            // returned as it is.
            if (displayOption != RawJpgPairDisplayOptions.Everything)
            {
                // The loop iterates a copy, because adding to the set while enumerating it would
                // throw.
                List<IDAMImageModel> selectedList = selected.ToList();
                // The added partner is the kind the option hides: with JpgOnly, a selected JPG
                // brings in its bound RAW, and with any other option, JPG partners are added.
                var pairedImageType = displayOption == RawJpgPairDisplayOptions.JpgOnly ? Infrastructure.Enums.RawJpgType.Raw : Infrastructure.Enums.RawJpgType.Jpg;
                foreach (var model in selectedList)
                {
                    if (model.TryGetBoundImage(pairedImageType, out IDAMImageModel pairedImage))
                    {
                        selected.Add(pairedImage);
                    }
                }
            }

            return selected.ToList();
        }

        public List<IDAMImageModel> GetMultiSelectedWithAllPairs(IEnumerable<IDAMImageModel> multiSelectedModels)
        {
            HashSet<IDAMImageModel> selected = new HashSet<IDAMImageModel>(multiSelectedModels ?? Enumerable.Empty<IDAMImageModel>());

            // Each image's bound partner is added whatever the display option, and a partner that
            // is already selected is kept once.
            foreach (var model in selected.ToList())
            {
                if (model.TryGetBoundImage(out IDAMImageModel pairedImage))
                {
                    selected.Add(pairedImage);
                }
            }

            return selected.ToList();
        }

        private void RaiseRawJpgPairDisplayOptionChanged(RawJpgPairDisplayOptions option)
        {
            _rawJpgPairEvents.RawJpgPairDisplayOptionChanged.Push(option);
        }
    }
}
