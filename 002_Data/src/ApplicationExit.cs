/// <summary>
/// Opens one exit confirmation window whose OK handler quits the application; while the cached
/// window reference is non-null, later calls create nothing.
/// </summary>
public class ApplicationExit
{
    private static ConfirmWindow confirm;

    public static void ConfirmExit()
    {
        if (confirm == null)
        {
            confirm = ConfirmWindow.Generate(Localization.Get("Exit.Message"), Localization.Get("Exit.OK"), Localization.Get("Exit.Cancel"), "ExitConfirmWindow");
            confirm.onOK = _ =>
            {
				UnityEngine.Application.Quit();
            };
        }
    }
}
