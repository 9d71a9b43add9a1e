/*
 * Serializable data shapes exchanged with the platform services: leaderboard periods, scores and
 * entries, and challenge info. It also holds the daily version window, whose IsSupported checks
 * the running app against a minimum and an optional maximum.
 */
using System.Collections.Generic;

namespace Elrizo.Legends.Services.Platform
{
	[System.Serializable]
	public class LeaderboardInfo
	{
		public static readonly string DAILY = "Daily";
		public static readonly string WEEKLY = "Weekly";

		public int startDate;
		public int nextStartDate;
		public string boardId;
		public string kind;
	}

    [System.Serializable]
    public class LeaderboardInfoContainer
    {
		public List<LeaderboardInfo> leaderboards;
    }
    
	[System.Serializable]
    public class LeaderboardScore {
        public string username;

        public string boardId;

        public int startDate;

        public long score;

        public long context;

        public int date;

        public int rank;
    }
    
    public class LeaderboardEntry {
        public string username;

        public int globalRank;

        public int score;

        public int context;

        public int startDate;

        public int date;
    }
    
	[System.Serializable]
    public class DailyConfigInfo {
		public string minVersion;
		public string maxVersion;

		public bool IsSupported(VersionInformation versionInformation)
		{
            // Parses "major.minor.patch|b1|b2|b3" into a tuple using this platform's build field:
            // index 1 on iPhone and by default, 2 on tvOS, 3 on macOS. A blank string, or one with
            // too few fields, gives null.
            VersionTuple VersionToTuple(string versionString)
            {
                if (string.IsNullOrWhiteSpace(versionString))
                    return null;

                int platformIndex;
                switch( UnityEngine.Application.platform) {
                case UnityEngine.RuntimePlatform.OSXPlayer:
                    platformIndex = 3;
                    break;
                case UnityEngine.RuntimePlatform.IPhonePlayer:
                    platformIndex = 1;
                    break;
                case UnityEngine.RuntimePlatform.tvOS:
                    platformIndex = 2;
                    break;
                default:
                    platformIndex = 1;
                    break;
                }

                var split = versionString.Split('|');
                if(platformIndex >= split.Length)
                    return null;
                var build = split[platformIndex];
                var semanticVersion = split[0].Split('.');
                return new VersionTuple(int.Parse(semanticVersion[0]), int.Parse(semanticVersion[1]),
                    int.Parse(semanticVersion[2]), int.Parse(build));
            }

			try 
			{
				var buildNumber = versionInformation.BuildNumber;
			    // The build number is repeated into all three fields so VersionToTuple finds it
			    // whatever the platform index. Version "1.4.2" with build 57 becomes
			    // "1.4.2|57|57|57", then (1, 4, 2, 57).
			    var newVersion = versionInformation.Version + "|" + buildNumber + "|" + buildNumber + "|" + buildNumber;
				VersionTuple minTuple = VersionToTuple(minVersion);
				VersionTuple maxTuple = VersionToTuple(maxVersion);
				VersionTuple currentTuple = VersionToTuple(newVersion);
				if (currentTuple.CompareTo(minTuple) < 0) 
				{
					return false;
				}
				// A null maximum means there is no upper bound.
				if (maxTuple != null && currentTuple.CompareTo(maxTuple) > 0)
				{
					return false;
				}
				return true;
			}
			catch (System.Exception e)
			{
				// Any failure, such as a non-numeric field, is logged and treated as unsupported.
				UnityEngine.Debug.LogException(e);
				return false;
			}
		}    
	}
	
	[System.Serializable]
    public class ChallengeInfo {
		public int seed;
		public DailyConfigInfo dailyConfig;
		public List<LeaderboardInfo> leaderboards;
	}
}
