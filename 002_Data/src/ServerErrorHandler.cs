/*
 * Turns a failed HTTP response into an error window. The constructor chooses an error code, a
 * localised message and details from the status code, then opens a window at once. Dispose then
 * either returns to the title or restarts the current scene. From outside, Execute is the entry
 * point, as the constructor is protected.
 */
using System.Collections.Generic;
using ZaldeTia;
using Newtonsoft.Json;

public class ServerErrorHandler : ErrorHandler
{
    private HTTPStatusCodes statusCode;

    protected ServerErrorHandler(HTTPErrorResponse res)
    {
        statusCode = res.StatusCode;
        // A timed-out request gets code 200 and every other failure gets 300.
        errorCode = res.TimedOut ? 200 : 300;
        message = GenerateMessage(res.StatusCode);
        detail = GenerateDetails(res);
        OpenWindowAccordingly();
    }

    public static void Execute(HTTPErrorResponse res)
    {
        new ServerErrorHandler(res);
    }

    public override void Dispose()
    {
        base.Dispose();

        // Maintenance, upgrade, unauthorized and teapot responses go back to the title; every
        // other status restarts the scene.
        if (statusCode == HTTPStatusCodes.MaintenanceCode || statusCode == HTTPStatusCodes.UpgradeRequired || statusCode == HTTPStatusCodes.Unauthorized || statusCode == HTTPStatusCodes.ImATeapot)
        {
            SceneController.Current.ReturnToTitle();
        }
        else
        {
            SceneController.Current.Restart();
        }
    }

    private string GenerateMessage(HTTPStatusCodes code)
    {
        // No status code means no response arrived, so it is reported as a timeout.
        if (code == default(HTTPStatusCodes))
        {
            return Localization.Get("ErrorWindow.Timeout");
        }
        if (code == HTTPStatusCodes.MaintenanceCode)
        {
            return Localization.Get("ErrorWindow.Maintenance");
        }
        if (code == HTTPStatusCodes.UpgradeRequired)
        {
            return Localization.Get("Errorwindow.UpgradeRequired");
        }
        if (code == HTTPStatusCodes.Unauthorized)
        {
            return Localization.Get("Errorwindow.Unauthorized");
        }
        if (code == HTTPStatusCodes.NotAcceptable)
        {
            return Localization.Get("Errorwindow.NotAcceptable");
        }
        return Localization.Get("ErrorWindow.ServerError");
    }

    private string GenerateDetails(HTTPErrorResponse res)
    {
        string details = string.Empty;

        // Without a status code, the details are the exception's message and stack trace, or empty
        // if there is no exception.
        if (res.StatusCode == default(HTTPStatusCodes))
        {
            if (res.Exception != null)
            {
                details += res.Exception.Message + "\n\n";
                details += res.Exception.StackTrace + "\n\n";
            }

            return details;
        }
        if (res.StatusCode == HTTPStatusCodes.MaintenanceCode)
        {
            // Uses the body's JSON 'message' field; a body that fails to parse or lacks the key
            // falls back to the default localised text.
            try
            {
                Dictionary<string, string> d = JsonConvert.DeserializeObject<Dictionary<string, string>>(res.DataAsText);
                details += d["message"];
            }
            catch
            {
                details += Localization.Get("ErrorWindow.DefaultMaintenanceMessage");
            }
            return details;
        }
        if (res.StatusCode == HTTPStatusCodes.ImATeapot)
        {
            try
            {
                Dictionary<string, string> d = JsonConvert.DeserializeObject<Dictionary<string, string>>(res.DataAsText);
                details += d["message"];
            }
            catch
            {
                details += Localization.Get("ErrorWindow.DefaultImATeapotMessage");
            }
            return details;
        }
        return details;
    }

    private void OpenWindowAccordingly()
    {
        // Unauthorized shows the plain ErrorWindow, though Dispose still sends it back to the
        // title.
        if (statusCode == HTTPStatusCodes.MaintenanceCode)
        {
            OpenWindow<MaintenanceWindow>("MaintenanceWindow");
        }
        else if (statusCode == HTTPStatusCodes.UpgradeRequired)
        {
            OpenWindow<UpgradeWindow>("UpgradeWindow");
        }
        else if (statusCode == HTTPStatusCodes.ImATeapot)
        {
            OpenWindow<ImATeapotWindow>("ImATeapotWindow");
        }
        else
        {
            OpenWindow<ErrorWindow>("ErrorWindow");
        }
    }
}
