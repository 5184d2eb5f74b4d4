using UnityEngine;
using SponsorPay;

namespace SponsorPay
{
	public class SPUtils
	{
		public static void printWarningMessage()
		{
			Debug.Log("WARNING: SponsorPay plugin is not available on this platform.");
			Debug.Log("WARNING: the \"" + SPUtils.GetMethodName() + "\" method does not do anything");
		}

		private static string GetMethodName()
		{
			System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
			// Frame 0 is this method and frame 1 is printWarningMessage, so frame 2 names the
			// method that called printWarningMessage.
			System.Diagnostics.StackFrame sf = st.GetFrame(2);
			return sf.GetMethod().Name;
		}
	}

	/// <summary>
	/// Indicates the success of a BrandEngage offer
	/// </summary>
	public class BrandEngageResponse : AbstractResponse
	{
		/// <summary>
		/// If the offers are successful this will be null
		/// otherwise an error string is returned.
		/// </summary>
		public string error { get; set; }

		/// <summary>
		/// The availability state of the offers.
		/// </summary>
		public bool offersAvailable { get; set; }
	}

	public class InterstitialResponse : AbstractResponse
	{
		public string error { get; set; }
		public bool adsAvailable{ get; set; }
	}

	public class InterstitialAdStatus : AbstractResponse
	{
		public string error { get; set; }
		public string closeReason { get; set; }
	}

	/// <summary>
	/// Specialized Response for the VCS module. Indicates the success
	/// of a call to the Virtual Currency Server including Error and Balance details.
	/// </summary>
	public class VCSResponse : AbstractResponse
	{
		/// <summary>
		/// The error and transaction are objects here, while the other responses report errors as
		/// strings.
		/// </summary>
		public RequestError error { get; set; }
		public SuccessfulCurrencyResponse transaction { get; set; }
	}

	/// <summary>
	/// Base type for every response here; only the success flag is shared.
	/// </summary>
	public class AbstractResponse
	{
		public bool success { get; set; }
	}
}
