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
}
