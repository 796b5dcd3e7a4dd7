/*
 * Holds one viewer's fields as getProtectViewers fills them from the viewers response. It offers
 * plain get/set properties and a one-line text form.
 */
using AI.Strings;
using Crestron.SimplSharp;     // For Basic SIMPL# Classes

namespace SOLNOTEC.Devices
{
	public class SOLNOTECUnifiViewer
	{
		private string viewerId;

		public string id {
			get => viewerId;
			set => viewerId = value;
		}

		private string viewerName;

		public string name {
			get => viewerName;
			set => viewerName = value;
		}

		private string viewerModelKey;

		public string modelKey {
			get => viewerModelKey;
			set => viewerModelKey = value;
		}

		private string viewerState;

		public string state {
			get => viewerState;
			set => viewerState = value;
		}

		private string viewerLiveView;

		public string liveView {
			get => viewerLiveView;
			set => viewerLiveView = value;
		}

		private int viewerStreamLimit;

		public int streamLimit {
			get => viewerStreamLimit;
			set => viewerStreamLimit = value;
		}

		public override string ToString()
		{
			// Joins id, name, state and liveView with separators obtained from ai.hq.
			return id + ai.hq(1788235252) + name + ai.hq(1788235252) + state + ai.hq(1788239077) + liveView;
		}
	}
}
