/*
 * Builds discovery messages with CommandHelper, parses them back, and checks that input which is
 * not exactly one whole message parses to null.
 */
using System.Linq;
using DalroTo.LorriVel.Discovery.Backend.Command;
using Xunit;

namespace Discovery.Tests
{
    public class CommandHelperTests
    {
        [Fact]
        public void A_message_reads_back_as_its_type_and_fields()
        {
            var bytes = new CommandHelper(MsgType.SetParameter, "AABBCCDDEE01", "10.0.0.5", "", "10.0.0.1").GetBytes();

            var read = CommandHelper.Parse(bytes);

            Assert.Equal(new byte[] { 0x10, 0x02 }, bytes.Take(2));
            // A message built as SetParameter starts with the bytes 0x10 0x02 and reads back as
            // ReqSetIp4. Its fields are joined with commas, and an empty field keeps its place.
            Assert.Equal((ushort)MsgType.ReqSetIp4, read.MsgTypeValue);
            Assert.Equal("AABBCCDDEE01,10.0.0.5,,10.0.0.1", read.MsgText);
            Assert.Equal("", CommandHelper.Parse(new CommandHelper(MsgType.GetServerList).GetBytes()).MsgText);
        }

        [Theory]
        [InlineData(new byte[0])]
        [InlineData(new byte[] { 0x10, 0x01, 0x00 })]
        [InlineData(new byte[] { 0x00, 0x01, 0x00, 0x05, 0x41 })]
        [InlineData(new byte[] { 0x00, 0x01, 0x00, 0x01, 0xFF })]
        public void What_is_not_one_whole_message_reads_as_null(byte[] data)
        {
            // Empty input and each of the short or malformed byte runs must give null rather than
            // throw.
            Assert.Null(CommandHelper.Parse(data));
        }
    }
}
