using System.Reflection;
using System.Windows.Forms;
using ClientSideBusiness.Forms.FormGather.GatherForms;
using Xunit;

public class DigitFilterTests
{
    /// <summary>Types one key into the named box of the form and tells whether the box keeps it.</summary>
    private static bool Takes(Form form, string box, char key)
    {
        var textBox = (TextBox)form.GetType().GetField(box, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
        var e = new KeyPressEventArgs(key);
        typeof(Control).GetMethod("OnKeyPress", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(textBox, new object[] { e });
        return !e.Handled;
    }

    [Fact]
    public void ConditionBoxesTakeDecimalsAndPageBoxesOnlyDigits()
    {
        using (var form = new FrmGather_Taobao_WebPage())
        {
            Assert.True(Takes(form, "Txt_LowestPrice", '.'));
            Assert.False(Takes(form, "Txt_LowestPrice", 'a'));
            Assert.True(Takes(form, "Txt_LowestPrice", '\b'));
            Assert.False(Takes(form, "Txt_GatherStartPage", '.'));
            Assert.True(Takes(form, "txtPageNum", '7'));
            Assert.False(Takes(form, "txtPageNum", '-'));
        }
    }

    [Fact]
    public void TiktokAndColleagueWindowsFilterTheirNumberBoxes()
    {
        using (var form = new FrmGather_Tiktok_ClassCz())
        {
            Assert.False(Takes(form, "Txt_LowestCosRatio", '.'));
            Assert.True(Takes(form, "Txt_LowestCosRatio", '5'));
        }
        using (var form = new FrmGather_TbColleague())
        {
            Assert.False(Takes(form, "txtMinSales", 'x'));
            Assert.True(Takes(form, "txtEndPage", '9'));
        }
    }
}
