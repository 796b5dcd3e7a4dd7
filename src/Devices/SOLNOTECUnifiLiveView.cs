namespace SOLNOTEC.Devices
{
	/// <summary>
	/// A live view of one camera, as the pick methods offer it.
	/// </summary>
	public class SOLNOTECUnifiLiveView
	{
		public string id { get; set; }

		public string name { get; set; }

		public string cameraId { get; set; }

		public override string ToString() => $"{id},{name},{cameraId}";
	}
}
