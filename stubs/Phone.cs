// A plain stand-in for the phone under the game, not a real device: it opens nothing outside this
// machine. It records what it is asked (pages, the share sheet, analytics, notifications, sounds),
// holds the native dialogs until the person at the host answers them, knows the installed apps and
// whether the internet is there, and takes the person out of the app and back.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Phone {
	public class Dialog {
		public string title;
		public string message;
		public string[] buttons;
		internal Action<int> answered;
	}

	public class Notification {
		public string action;
		public string title;
		public string message;
	}

	public static bool internet = true;
	public static HashSet<string> installedApps = new HashSet<string>();
	public static List<Dialog> dialogs = new List<Dialog>();
	public static List<Notification> notifications = new List<Notification>();
	public static List<string> said = new List<string>();

	/// <summary>Each thing the phone is asked, as it happens: its kind and what it was.</summary>
	public static event Action<string, string> Said;
	public static event Action<string> NotificationOpened;

	public static void Reset() {
		internet = true;
		installedApps.Clear();
		dialogs.Clear();
		notifications.Clear();
		said.Clear();
		Said = null;
		NotificationOpened = null;
	}

	internal static void Record(string kind, string text) {
		said.Add(kind + ": " + text);
		if (Said != null) {
			Said(kind, text);
		}
	}

	/// <summary>Another app takes the screen (a browser, the store, the share sheet).</summary>
	internal static void OpenPage(string url) {
		Record("page", url);
		Engine.SetPaused(true);
	}

	internal static void ShowDialog(string title, string message, string[] buttons, Action<int> answered) {
		Dialog dialog = new Dialog();
		dialog.title = title;
		dialog.message = message;
		dialog.buttons = buttons;
		dialog.answered = answered;
		dialogs.Add(dialog);
		Record("dialog", title + ": " + message + " [" + string.Join(" / ", buttons) + "]");
	}

	/// <summary>The person taps a button (0 the first) of the dialog on top, if one is open.</summary>
	public static void Answer(int button) {
		if (dialogs.Count == 0) {
			return;
		}
		Dialog dialog = dialogs[dialogs.Count - 1];
		dialogs.Remove(dialog);
		dialog.answered(Math.Min(button, dialog.buttons.Length - 1));
	}

	internal static void Schedule(string action, string title, string message) {
		Notification notification = new Notification();
		notification.action = action;
		notification.title = title;
		notification.message = message;
		notifications.Add(notification);
		Record("notification", "scheduled \"" + title + "\": " + message);
	}

	/// <summary>The person opens the first notification, if one is shown: the app comes to the front with its action.</summary>
	public static void OpenNotification() {
		if (notifications.Count == 0) {
			return;
		}
		Notification notification = notifications[0];
		notifications.Clear();
		Engine.SetPaused(false);
		if (NotificationOpened != null) {
			NotificationOpened(notification.action);
		}
	}

	internal static object JavaCall(AndroidJavaObject target, string member, object[] args) {
		AndroidJavaObject result = new AndroidJavaObject();
		if (target.className == "com.unity3d.player.UnityPlayer" && member == "currentActivity") {
			result.className = "android.app.Activity";
		}
		else if (target.className == "android.net.Uri" && member == "parse") {
			result.className = "android.net.Uri";
			result.value = args[0];
		}
		else if (target.className == "android.app.Activity" && member == "shareTextAndImage") {
			Record("share", args[1] + " (picture " + (args[2] as AndroidJavaObject).value + ")");
			Engine.SetPaused(true);
			return null;
		}
		else {
			throw new NotSupportedException("The phone stand-in has no " + target.className + "." + member);
		}
		return result;
	}
}
