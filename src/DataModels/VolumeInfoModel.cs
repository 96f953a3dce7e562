/*
 * Holds a volume serial number and serializes it to JSON under the key VolumeSerialNumber.
 */
using Newtonsoft.Json;

namespace Sydalin.DAM.Core.DataModels
{
	public class VolumeInfoModel
	{
		[JsonProperty("VolumeSerialNumber")]
		public string VolumeSerialNumber { get; set; }

		public string ToJson()
		{
			return JsonConvert.SerializeObject(this);
		}
	}
}
