using System.Linq;
using LemonUI.Menus;
using Xunit;

public class MenuTests
{
    static string[] Down(int rows) => Enumerable.Repeat("FrontendDown", rows).ToArray();

    [Fact]
    public void MenuKeyOpensTheMainMenuWhoseRowsOpenEachSubmenuAndCancelComesBack()
    {
        TestGame.Do("");
        TestGame.CloseMenus();
        TestGame.Do("F5");
        Assert.True(Menu.menu.Visible);

        string[] rows = { "Player appearance", "Quadcopter", "Vehicles", "Bodyguards", "Backpack", "Edit build", "Mod Settings" };
        for (int row = 0; row < rows.Length; row++)
        {
            var submenu = ((NativeSubmenuItem)Menu.menu.Items[row]).Menu;
            TestGame.Do("FrontendAccept");
            Assert.True(submenu.Visible, rows[row]);
            Assert.False(Menu.menu.Visible, rows[row]);
            Assert.Contains("--- " + rows[row] + " ---", TestGame.Shown);
            TestGame.Do("FrontendCancel");
            Assert.False(submenu.Visible, rows[row]);
            Assert.True(Menu.menu.Visible, rows[row]);
            TestGame.Do("FrontendDown");
        }

        TestGame.Do("F5");
        Assert.False(Menu.pool.AreAnyVisible);
    }

    [Theory]
    [InlineData("F5", "F5", true)]
    [InlineData("F6", "F5", false)]
    [InlineData("CTRL+F5", "F5", false)]
    [InlineData("SHIFT+F5", "F5", false)]
    [InlineData("F55", "F5", false)]
    public void MenuKeySettingDecidesWhichKeyOpensTheMenu(string menuKey, string pressed, bool opens)
    {
        TestGame.Do("");
        TestGame.CloseMenus();
        var settings = JsonDatas.ZombiModDatas.Settings;
        string saved = settings.MenuKey;
        try
        {
            settings.MenuKey = menuKey;
            TestGame.Do(pressed);
            Assert.Equal(opens, Menu.menu.Visible);
        }
        finally
        {
            settings.MenuKey = saved;
            TestGame.CloseMenus();
        }
    }
}
