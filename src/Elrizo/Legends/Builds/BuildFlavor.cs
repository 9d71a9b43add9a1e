/*
 * Holds per-build settings as a tree of [Serializable] classes with public fields, so a serializer
 * can fill the whole tree from one data source. BuildFlavor is the root, and each nested class
 * groups the fields for one area of the build. Only IsDemo adds logic on top of the stored values.
 */
using System;
using Elrizo.Battlechest.Common.Hexes;
using UnityEngine;

namespace Elrizo.Legends.Builds
{
	/// <summary>
	/// [Serializable] on each nested class lets it be serialized inside BuildFlavor rather than
	/// skipped.
	/// </summary>
	[Serializable]
	public class BuildFlavor
	{
		public String id;
		public String store;
		public Boolean showSplashVideos;
		public BuildFlavorSROptions sroptions;
		public BuildFlavorCredits credits;
		public BuildFlavorAnalytics analytics;
		public BuildFlavorGame game;
		public BuildFlavorUserReporting userReporting;
		public BuildFlavorCloud cloud;
		public BuildFlavorDrm drm;
		public BuildFlavorQuickPlayArena quickPlayArena;
		public BuildFlavorDemo demo;
		public BuildFlavorLocalization localization;
		public BuildFlavorChallenge challenge;

		/// <summary>
		/// A missing demo section counts as not a demo, so data that omits it never throws here.
		/// Only a present section with enabled set to true returns true.
		/// </summary>
		public Boolean IsDemo()
		{
			return demo != null && demo.enabled;
		}
	}

	[Serializable]
	public class BuildFlavorCredits
	{
		public String creditsTag;
	}

	[Serializable]
	public class BuildFlavorSROptions
	{
		public Boolean enabledByDefault;
		public Boolean enableCheats;
	}

	[Serializable]
	public class BuildFlavorAnalytics
	{
		public Boolean enabled;
	}

	[Serializable]
	public class BuildFlavorGame
	{
		public Boolean skipEnabled;
	}

	[Serializable]
	public class BuildFlavorUserReporting
	{
		public String url;
		public String keyReportId;
		public String keyOS;
		public String keyDeviceModel;
		public String keyDeviceDetail;
		public String keyVersion;
		public String keyBuildHash;
		public String keyAdventure;
		public String keyQuest;
		public String keyCombat;
		public String keyLegend;
		public String keyCompanions;
		public String urlExtra;
		public String keyReportIdExtra;
		public String keyExtraData;
		public String customUrlScheme;
	}

	[Serializable]
	public class BuildFlavorCloud
	{
		public String container;
	}

	[Serializable]
	public class BuildFlavorDrm
	{
		public Boolean afp;
	}

	[Serializable]
	public class BuildFlavorQuickPlayArena
	{
		public String leaderboardDailyId;
		public String leaderboardWeeklyId;
		public Boolean sendFormReport;
	}

	[Serializable]
	public class BuildFlavorDemo
	{
		public Boolean enabled;
		public String[] adventures;
		public Int32 maxSteps;
	}

	[Serializable]
	public class BuildFlavorLocalization
	{
		public String overridePath;
		public String overrideSuffix;
	}

	[Serializable]
	public class BuildFlavorChallenge
	{
		public String url;
	}
}
