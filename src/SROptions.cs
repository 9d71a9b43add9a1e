using System;
using System.ComponentModel;
using Elrizo.Legends;
using Elrizo.Legends.Services.Persistence;
using Elrizo.Legends.Services.UserReports;
using Elrizo.Legends.SRDebuggerOptions;
using UnityEngine;

/// <summary>
/// Example game options object.
/// </summary>
public class SROptions
{
	/// <summary>
	/// One shared instance, reached through Current.
	/// </summary>
	private static readonly SROptions _current = new SROptions();
	
	#region Attributes
	
	// Attributes that are used to augment/modify the display of the options. The use of these
	// attributes is entirely optional. If they are not applied, the options will use
	// default/automatic values.


	[AttributeUsage(AttributeTargets.Property)]
	public sealed class NumberRangeAttribute : Attribute
	{
		public readonly double Max;
		public readonly double Min;
		
		public NumberRangeAttribute(double min, double max)
		{
			Min = min;
			Max = max;
		}
	}

	[AttributeUsage(AttributeTargets.Property)]
	public sealed class IncrementAttribute : Attribute
	{
		public readonly double Increment;

		public IncrementAttribute(double increment)
		{
			Increment = increment;
		}
	}
	
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
	public sealed class SortAttribute : Attribute
	{
		public readonly int SortPriority;

		public SortAttribute(int priority)
		{
			SortPriority = priority;
		}
	}
	
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
	public sealed class DisplayNameAttribute : Attribute
	{
		public readonly string Name;
		
		public DisplayNameAttribute(string name)
		{
			Name = name;
		}
	}
	#endregion
	
	
	/// <summary>
	/// The status text below updates through the callback while the report posts.
	/// </summary>
	[Category("_UserReporting")]
	public void ReportIssue()
	{
		// Show some sort of status
		UserReportGenerator.PostForm(s => ReportStatus = s);
	}
	
	private string reportStatus = "";

	[Category("_UserReporting")]
	public string ReportStatus
	{
		get { return reportStatus; }
		// The setter raises PropertyChanged so the debug panel shows the new status.
		private set
		{
			reportStatus = value; 
			OnPropertyChanged(nameof(ReportStatus));
		}
	}


	[Category("_UserReporting")]
	public void ReportIssueNative()
	{
		// The panel is hidden before the native share sheet opens.
		SRDebug.Instance.HideDebugPanel();
		UserReportGenerator.NativeShareReport();
	}

	[Category("_UserReporting")]
	public string DebugUserName
	{
		// Stored in user settings under DEBUG_USER_NAME and defaults to an empty string.
		get { return UserSettings.Get("DEBUG_USER_NAME",""); }
		set { UserSettings.Set("DEBUG_USER_NAME", value); }
	}


	

	// Shorthand accessors for simplified readability of script code
	public static SROptions Current
	{
		get { return _current; }
	}
	
	// A delegate can be added to the options class as a event that's raised when any property is
	// changed. This delegate is automatically bound by SRDebugger to update the UI as needed.
	public event SROptionsPropertyChanged PropertyChanged;
	public readonly SROptionsDefaultContainer DefaultContainer;

	public SROptions()
	{
		DefaultContainer = new SROptionsDefaultContainer();
	}
	
	public void OnPropertyChanged(string propertyName)
	{
		// No listeners may be attached yet, so the event is checked before it is raised.
		if (PropertyChanged != null)
		{
			PropertyChanged(this, propertyName);
		}
	}
} // end of SROptions
