/*
 * Checks how EditViewModel turns a stored list into editable lines. On load, full-width and ASCII
 * commas both split values and a trailing empty item is dropped. The numbering toggle adds "n、"
 * prefixes and then removes them again.
 */
using Xunit;

namespace PropertyCardV2.Tests
{
    public class EditViewModelTests
    {
        [Fact]
        public void LoadedCommand_PutsOneStoredValueOnEachLine()
        {
            // Mixed comma kinds plus a trailing comma: "a，b,c," becomes three lines with no empty
            // fourth line.
            EditViewModel vm = new EditViewModel { TxtValue = "a，b,c," };

            vm.LoadedCommand.Execute(null);

            Assert.Equal("a\r\nb\r\nc", vm.TxtValue);
        }

        [Fact]
        public void ShowNumCmd_NumbersTheLinesAndStripsThemAgain()
        {
            EditViewModel vm = new EditViewModel { TxtValue = "a\r\nb\r\nc" };

            vm.ShowNumCmd.Execute(null);
            Assert.True(vm.IsShowNum);
            // Numbering starts at 1 and uses the "、" separator, one prefix per line.
            Assert.Equal("1、a\r\n2、b\r\n3、c", vm.TxtValue);

            vm.ShowNumCmd.Execute(null);
            Assert.False(vm.IsShowNum);
            Assert.Equal("a\r\nb\r\nc", vm.TxtValue);
        }
    }
}
