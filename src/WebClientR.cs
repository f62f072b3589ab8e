/*
 * Subclasses WebClient to record in TargetUri the URI of the response that was actually reached
 * after redirects.
 */
using System;
using System.Net;

namespace RoboSearchY
{
	/// <summary>
	/// リダイレクト先のURLを調べるため名前空間
	/// </summary>
	public class WebClientR : WebClient
	{
		/// <summary>リダイレクト先のURL</summary>
		public Uri TargetUri;

		// リダイレクトを検知するため、GetWebResponseをオーバーライド
		protected override WebResponse GetWebResponse(WebRequest request)
		{
			try
			{
				WebResponse response = base.GetWebResponse(request);
				this.TargetUri = response.ResponseUri;
				return response;
			}
			catch
			{
				// On failure TargetUri becomes about:blank and null is returned instead of the
				// exception.
				this.TargetUri = new Uri("about:blank");
				return null;
			}
		}
	}
}
