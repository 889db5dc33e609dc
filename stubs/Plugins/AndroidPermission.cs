// Stand-in for the Android runtime-permission plug-in and the device's permission dialog. The
// device's answers are settings: what is granted already, what was refused before (the system
// then wants an explanation first), what the user answers, and a check that fails.
using System;
using System.Collections.Generic;

public class CheckEventArgs : EventArgs
{
    public string permission;
}

public class ErrorEventArgs : EventArgs
{
    public string permission;
}

public class ResultEventArgs : EventArgs
{
    public int requestCode;
    public string[] denined;
    public string[] granted;
}

public class AndroidPermission
{
    public static List<string> grantedPermissions = new List<string>();
    public static List<string> refusedPermissions = new List<string>();
    public static bool userGrants = true;
    public static bool checkFails = false;

    // The title and message of the last explanation dialog shown.
    public static string dialogTitle;
    public static string dialogMessage;

    public Action<CheckEventArgs> OnCheckExplainAction;
    public Action<CheckEventArgs> OnCheckNonExplainAction;
    public Action<CheckEventArgs> OnCheckAlreadyAction;
    public Action<ErrorEventArgs> OnCheckFailedAction;
    public Action<ResultEventArgs> OnResultAction;

    /// <summary>
    /// There is no activity to bind to here.
    /// </summary>
    public void Init()
    {
    }

    public void CheckPermission(string permission, int requestCode)
    {
        if (checkFails)
        {
            OnCheckFailedAction(new ErrorEventArgs { permission = permission });
        }
        else if (grantedPermissions.Contains(permission))
        {
            OnCheckAlreadyAction(new CheckEventArgs { permission = permission });
        }
        else if (refusedPermissions.Contains(permission))
        {
            OnCheckExplainAction(new CheckEventArgs { permission = permission });
        }
        else
        {
            OnCheckNonExplainAction(new CheckEventArgs { permission = permission });
        }
    }

    /// <summary>
    /// The system dialog: the user's answer grants or refuses the permission.
    /// </summary>
    public void RequestPermission(string permission, int requestCode)
    {
        ResultEventArgs result = new ResultEventArgs { requestCode = requestCode };
        if (userGrants)
        {
            grantedPermissions.Add(permission);
            refusedPermissions.Remove(permission);
            result.granted = new[] { permission };
            result.denined = new string[0];
        }
        else
        {
            refusedPermissions.Add(permission);
            result.granted = new string[0];
            result.denined = new[] { permission };
        }
        OnResultAction(result);
    }

    /// <summary>
    /// The explanation is shown, then the permission is asked for.
    /// </summary>
    public void ShowDialog(string permission, int requestCode, string title, string message)
    {
        dialogTitle = title;
        dialogMessage = message;
        RequestPermission(permission, requestCode);
    }
}
