/*
 * When Escape is released, closes every open window set to Hide or Toggle, and every open window
 * set to HideIfFocused that has focus. Only if no window was closed does it open the closed
 * windows set to Toggle, so Escape alternates those windows.
 */
namespace UnityEngine.UI
{
    public class UIWindowManager : MonoBehaviour
    {
        protected virtual void Update()
        {
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                var isShowNext = true;
                var windows = UIWindow.GetWindows();

                foreach (var w in windows)
                {
                    if (w.escapeKeyAction == UIWindow.EscapeKeyAction.None)
                        continue;

                    if (!w.IsOpen)
                        continue;

                    if (w.escapeKeyAction == UIWindow.EscapeKeyAction.Hide ||
                        w.escapeKeyAction == UIWindow.EscapeKeyAction.Toggle ||
                        (w.escapeKeyAction == UIWindow.EscapeKeyAction.HideIfFocused && w.IsFocused))
                    {
                        w.Hide();
                        isShowNext = false;
                    }
                }

                // isShowNext stays true only when the first pass hid nothing; for example, a
                // Toggle menu opens only when no other window was dismissed.
                if (isShowNext)
                {
                    foreach (var w in windows)
                    {
                        if (w.IsOpen)
                            continue;

                        if (w.escapeKeyAction == UIWindow.EscapeKeyAction.Toggle)
                        {
                            w.Show();
                        }
                    }
                }
            }
        }
    }
}
