/*
 * This test drives the licence dialog through a script. OK with an empty key gives a warning. A
 * filled key is refused once before the server is started and again after it answers, and Cancel
 * then ends the dialog with DialogResult.Cancel.
 */
using System.Windows.Forms;
using RoboSearchY.Stubs;
using Xunit;

namespace RoboSearchY.Tests
{
    public class LicenceTests
    {
        [Fact]
        public void EmptyKeyIsWarnedKeysAreRefusedAndCancelEnds()
        {
            UiScript ui = null;
            ShopStub server = null;
            bool stillOpen = false;
            F_KeyCtrl dialog;
            using (ui = new UiScript(
                () => UiScript.Click("F_KeyCtrl", "btnOK"),
                () => ui.TakeMessage(),
                () => { UiScript.Get<TextBox>(UiScript.Find("F_KeyCtrl"), "KeyTextBox").Text = "ABCD-EFGH-1234"; return UiScript.Click("F_KeyCtrl", "btnOK"); },
                () => ui.TakeMessage(),
                // Now the licence server answers, and refuses.
                () => (server = new ShopStub(ShopStub.LicenseServer.Port)) != null && UiScript.Click("F_KeyCtrl", "btnOK"),
                () => ui.TakeMessage(),
                () => { stillOpen = UiScript.Find("F_KeyCtrl") != null; return UiScript.Click("F_KeyCtrl", "btnCancel"); }))
            {
                try
                {
                    // Mode 0 makes the constructor show the dialog itself, so this call returns
                    // only after the script has pressed Cancel.
                    dialog = new F_KeyCtrl(0);
                }
                finally
                {
                    // The server is created inside the script, so it is null if that step never
                    // ran.
                    server?.Dispose();
                }
            }
            Assert.Equal(new[] { "ライセンスキーが入力されていません", "ライセンスキーを確認できませんでした", "ライセンスキーを確認できませんでした" }, ui.Messages);
            Assert.True(stillOpen);
            Assert.Equal(DialogResult.Cancel, dialog.DialogResult);
        }
    }
}
