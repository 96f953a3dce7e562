/*
 * Tracks RAW and JPG images by file name and links a JPG and a RAW of the same name into a pair
 * when their capture times are close. Paired images are marked JpgWithRaw and Raw, and unmatched
 * ones are marked Simple. Each public method splits on extension and calls a JPG or RAW variant,
 * which updates the two name dictionaries and the double-key pair store together. Pairing a model
 * here first unpairs it from any other processor it was assigned to. TryUnpair resets both images
 * of a pair to Simple, while Forget resets only the partner.
 */
using System;
using Common.Infrastructure.Common.Collections;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Infrastructure.Enums;
using System.Collections.Generic;

namespace Sydalin.DAM.Core.Models.Nodes
{
    public class RawJpgPairProcessor: IRawJpgPairProcessor
    {
        /// <summary>
        /// Extensions are matched by exact list membership. Any other extension, including a
        /// differently written form of these two entries, is handled as RAW.
        /// </summary>
        private static readonly List<string> JpgExtensions = new List<string> { "jpg", "jpeg" };

        /// <summary>
        /// The limit is inclusive: capture times 4 or 5 seconds apart still pair, while 6 seconds
        /// apart do not.
        /// </summary>
        private const int PairTimeDiffSeconds = 5;

        /// <summary>
        /// Each dictionary keeps one image per file name. The model registered first under a name
        /// keeps it until it is unpaired or forgotten.
        /// </summary>
        private readonly Dictionary<string, IDAMImageModel> _imagesRaw = new Dictionary<string, IDAMImageModel>();
        private readonly Dictionary<string, IDAMImageModel> _imagesJpg = new Dictionary<string, IDAMImageModel>();

        /// <summary>
        /// Stores each pair under its JPG as the first key and its RAW as the second key, so either
        /// image finds the pair.
        /// </summary>
        private readonly DoubleKeyLazyConcurrentDictionary<IDAMImageModel, IDAMImageModel, RawJpgPair> _pairs = new DoubleKeyLazyConcurrentDictionary<IDAMImageModel, IDAMImageModel, RawJpgPair>(false);

        /// <summary>
        /// Empties all tracking without changing the RawJpgType or RawJpgPairProcessor already set
        /// on the models.
        /// </summary>
        public void Clear()
        {
            _imagesRaw.Clear();
            _imagesJpg.Clear();
            _pairs.Clear();
        }

        public void Forget(IDAMImageModel model)
        {
            // A model whose name and extension cannot be obtained is ignored here, as it is in
            // TryPair and TryUnpair.
            if (model.GetFileNameAndExtension(out string fileName, out string ext))
            {
                if (JpgExtensions.Contains(ext))
                {
                    ForgetJpg(model, fileName);
                }
                else
                {
                    ForgetRaw(model, fileName);
                }
            }
        }

        public void TryPair(IDAMImageModel model)
        {
            if (model.GetFileNameAndExtension(out string fileName, out string ext))
            {
                if (JpgExtensions.Contains(ext))
                {
                    TryPairJpg(model, fileName);
                }
                else
                {
                    TryPairRaw(model, fileName);
                }
            }
        }

        public void TryUnpair(IDAMImageModel model)
        {
            if (model.GetFileNameAndExtension(out string fileName, out string ext))
            {
                if (JpgExtensions.Contains(ext))
                {
                    TryUnpairJpg(model, fileName);
                }
                else
                {
                    TryUnpairRaw(model, fileName);
                }
            }
        }

        /// <summary>
        /// The lookup side follows the requested type. Asking for Raw treats model as the JPG and
        /// returns its RAW, while asking for JpgWithRaw treats it as the RAW and returns its JPG.
        /// Any other type, or no pair, returns false with boundImage null.
        /// </summary>
        public bool TryGetBoundImage(IDAMImageModel model, RawJpgType needRawJpgType, out IDAMImageModel boundImage)
        {
            var result = false;
            boundImage = null;
            if (needRawJpgType == RawJpgType.Raw && _pairs.TryGetValueByFirstKey(model, out RawJpgPair pairForJpg))
            {
                boundImage = pairForJpg.RawModel;
                result = true;
            }
            else if (needRawJpgType == RawJpgType.JpgWithRaw &&  _pairs.TryGetValueBySecondKey(model, out RawJpgPair pairForRaw))
            {
                boundImage = pairForRaw.JpgModel;
                result = true;
            }
            return result;
        }

        private void TryPairJpg(IDAMImageModel modelJpg, string fileName)
        {
            // When a model moves between processors, it is unpaired in the old one first, so it
            // does not stay counted as paired there.
            if (modelJpg.RawJpgPairProcessor != this)
            {
                modelJpg.RawJpgPairProcessor?.TryUnpair(modelJpg);
                modelJpg.RawJpgPairProcessor = this;
            }
            //no need to update modelJpg.RawJpgPairProcessor if it is this processor

            if (!_imagesJpg.ContainsKey(fileName))
            {
                _imagesJpg.Add(fileName, modelJpg);

                // Pairing needs a RAW registered under the same name and capture times within
                // PairTimeDiffSeconds. If the names match but the times are too far apart, this
                // JPG is left Simple and the RAW is not changed.
                if (_imagesRaw.TryGetValue(fileName, out IDAMImageModel modelRaw) && IsPairCaptureTimeValid(modelJpg, modelRaw))
                {
                    Pair(modelJpg, modelRaw);
                }
                else
                {
                    modelJpg.SetRawJpgType(RawJpgType.Simple);
                }
            }
            //else the image is the same as the one we have - no need to look for unpair - unpair was done when this image was added
        }

        private void TryPairRaw(IDAMImageModel modelRaw, string fileName)
        {
            if (modelRaw.RawJpgPairProcessor != this)
            {
                modelRaw.RawJpgPairProcessor?.TryUnpair(modelRaw);
                modelRaw.RawJpgPairProcessor = this;
            }
            //no need to update modelRaw.RawJpgPairProcessor if it is this processor

            if (!_imagesRaw.ContainsKey(fileName))
            {
                _imagesRaw.Add(fileName, modelRaw);

                // Works like TryPairJpg with the two dictionaries swapped.
                if (_imagesJpg.TryGetValue(fileName, out IDAMImageModel modelJpg) && IsPairCaptureTimeValid(modelJpg, modelRaw))
                {
                    Pair(modelJpg, modelRaw);
                }
                else
                {
                    modelRaw.SetRawJpgType(RawJpgType.Simple);
                }
            }
            //else the image is the same as the one we have - no need to look for unpair - unpair was done when this image was added
        }

        private void Pair(IDAMImageModel modelJpg, IDAMImageModel modelRaw)
        {
            // Types change only when TryAdd accepts the pair. If it refuses, both images keep
            // their current types.
            if (_pairs.TryAdd(new RawJpgPair(modelJpg, modelRaw)))
            {
                modelJpg.SetRawJpgType(RawJpgType.JpgWithRaw);
                modelRaw.SetRawJpgType(RawJpgType.Raw);
            }
        }

        private void TryUnpairJpg(IDAMImageModel modelJpg, string fileName)
        {
            // Both images go back to Simple, and the file name this image holds is freed even if
            // there was no pair.
            if (_pairs.TryRemoveByFirstKey(modelJpg, out RawJpgPair pair))
            {
                pair.JpgModel.SetRawJpgType(RawJpgType.Simple);
                pair.RawModel.SetRawJpgType(RawJpgType.Simple);
            }

            // The name is released only when this exact model holds it, so another model
            // registered under the same name stays in place.
            if (_imagesJpg.TryGetValue(fileName, out IDAMImageModel storedJpg) && storedJpg == modelJpg)
                _imagesJpg.Remove(fileName);
        }

        private void TryUnpairRaw(IDAMImageModel modelRaw, string fileName)
        {
            // Works like TryUnpairJpg, but the pair is found through the RAW key.
            if (_pairs.TryRemoveBySecondKey(modelRaw, out RawJpgPair pair))
            {
                pair.JpgModel.SetRawJpgType(RawJpgType.Simple);
                pair.RawModel.SetRawJpgType(RawJpgType.Simple);
            }
            
            if (_imagesRaw.TryGetValue(fileName, out IDAMImageModel storedRaw) && storedRaw == modelRaw)
                _imagesRaw.Remove(fileName);
        }

        private void ForgetJpg(IDAMImageModel modelJpg, string fileName)
        {
            if (_pairs.TryRemoveByFirstKey(modelJpg, out RawJpgPair pair))
            {
                //no need to call SetRawJpgType here because the model will be actually removed or return to an empty pair
                pair.RawModel.SetRawJpgType(RawJpgType.Simple);
            }

            if (_imagesJpg.TryGetValue(fileName, out IDAMImageModel storedJpg) && storedJpg == modelJpg)
                _imagesJpg.Remove(fileName);
        }

        private void ForgetRaw(IDAMImageModel modelRaw, string fileName)
        {
            if (_pairs.TryRemoveBySecondKey(modelRaw, out RawJpgPair pair))
            {
                //no need to call SetRawJpgType here because the model will be actually removed or return to an empty pair
                pair.JpgModel.SetRawJpgType(RawJpgType.Simple);
            }

            if (_imagesRaw.TryGetValue(fileName, out IDAMImageModel storedRaw) && storedRaw == modelRaw)
                _imagesRaw.Remove(fileName);
        }

        private bool IsPairCaptureTimeValid(IDAMImageModel imageModel1, IDAMImageModel imageModel2)
        {
            // The absolute difference is used, so the order of the two arguments does not matter.
            var timeDiff = imageModel1.CaptureTime - imageModel2.CaptureTime;
            return Math.Abs(timeDiff.TotalSeconds) <= PairTimeDiffSeconds;
        }
    }
}
