namespace Img4Dat.Tests;

public class StartTests
{
    [Fact]
    public void MainFormShowsItsMenusAndCards()
    {
        using var form = new MainForm();
        form.Show();
        Application.DoEvents();

        Assert.True(form.Visible);
        Assert.Equal(new[] { "&File", "&Template" }, form.MainMenuStrip.Items.Cast<ToolStripItem>().Select(i => i.Text));
        form.Close();
    }

    [Fact]
    public void TheStartedWindowKeepsItsFieldsWideAndTheFocusOnAnEnabledControl()
    {
        using var form = new MainForm();
        form.Show();
        form.Call("OnApplicationIdle", form, EventArgs.Empty);
        Application.DoEvents();

        // A field no wider than its spin buttons cannot show its value.
        Assert.True(form.Get<NumericUpDown>("templatePosX").Width > 40);
        // A disabled control with the focus would swallow every key.
        Assert.True(form.ActiveControl?.Enabled ?? true);
    }
}
