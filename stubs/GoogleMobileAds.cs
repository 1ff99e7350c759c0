// Stand-in for Google's ad service (GoogleMobileAds.Api), written for this project: no ad is
// fetched or shown. A load prints what it asks for; failNextLoad, which only a test sets, makes
// the next banner load fail and raise AdFailedToLoad.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api {
	public enum AdPosition { Top, Bottom }

	public class AdSize {
		public static readonly AdSize Banner = new AdSize("Banner 320x50");
		readonly string name;
		AdSize(string name) { this.name = name; }
		public override string ToString() { return name; }
	}

	public class AdRequest {
		internal List<string> testDevices = new List<string>();

		public class Builder {
			AdRequest request = new AdRequest();

			public Builder AddTestDevice(string deviceId) {
				request.testDevices.Add(deviceId);
				return this;
			}

			public AdRequest Build() {
				return request;
			}
		}

		internal void Print(string what) {
			Debug.Log("Ad request: " + what + ", test devices " + string.Join(", ", testDevices));
		}
	}

	public class AdFailedToLoadEventArgs : EventArgs {
		public string Message;
	}

	public class BannerView {
		public static bool failNextLoad;
		readonly string adUnitId;
		readonly AdSize adSize;
		readonly AdPosition position;
		public event EventHandler<AdFailedToLoadEventArgs> AdFailedToLoad;

		public BannerView(string adUnitId, AdSize adSize, AdPosition position) {
			this.adUnitId = adUnitId;
			this.adSize = adSize;
			this.position = position;
		}

		/// <summary>
		/// A load that doesn't fail raises nothing here, whereas the plugin's banner also raises
		/// AdLoaded when an ad arrives.
		/// </summary>
		public void LoadAd(AdRequest request) {
			request.Print("banner " + adUnitId + ", " + adSize + ", " + position);
			if (failNextLoad) {
				failNextLoad = false;
				if (AdFailedToLoad != null) {
					AdFailedToLoad(this, new AdFailedToLoadEventArgs { Message = "No fill" });
				}
			}
		}

		public void Destroy() {
			Debug.Log("Banner destroyed: " + adUnitId);
		}
	}

	public class InterstitialAd {
		readonly string adUnitId;

		public InterstitialAd(string adUnitId) {
			this.adUnitId = adUnitId;
		}

		public void LoadAd(AdRequest request) {
			request.Print("interstitial " + adUnitId);
		}
	}
}
