/*
 * Checks the game-server messages by writing one with Save through a BinaryWriter into a
 * MemoryStream, rewinding the stream, and reading it into a new object with Load, then comparing
 * the fields.
 */
using System.IO;
using Xunit;

namespace Game.Tests
{
	// The game server's protocol: a request written by the game's XDR serializer reads back equal.
	public class ProtocolTests
	{
		[Fact]
		public void SyncRequestWithSubMessagesRoundTrips()
		{
			var sent = new STAR_REQ_TX_SyncUserZoneAndStage { syncDate = 1700000000123L };
			sent.dirtyStageList.Add(new STAR_ST_Stage { stageNo = 3, stageScore = 4200, stageMedalType = 2, stageJson = "{\"a\":\"ü\"}", failCount = 1, firstClearDate = 99 });
			// The second stage leaves most fields at their defaults and has an empty JSON string,
			// which covers the empty case next to the non-ASCII one above.
			sent.dirtyStageList.Add(new STAR_ST_Stage { stageNo = 4, stageJson = "" });

			var buffer = new MemoryStream();
			sent.Save(new BinaryWriter(buffer));
			// The bytes Save wrote must number exactly what GetLength reports.
			Assert.Equal(sent.GetLength(), (int)buffer.Length);

			// Rewinds so that Load starts at the first byte Save wrote.
			buffer.Position = 0;
			var read = new STAR_REQ_TX_SyncUserZoneAndStage();
			read.Load(new BinaryReader(buffer));
			Assert.Equal(sent.syncDate, read.syncDate);
			Assert.Empty(read.dirtyZoneList);
			Assert.Equal(2, read.dirtyStageList.Count);
			var stage = read.dirtyStageList[0];
			Assert.Equal((3, 4200, (sbyte)2, "{\"a\":\"ü\"}", 1, 99L), (stage.stageNo, stage.stageScore, stage.stageMedalType, stage.stageJson, stage.failCount, stage.firstClearDate));
			Assert.Equal(4, read.dirtyStageList[1].stageNo);
		}

		[Fact]
		public void LoadRefusesAnotherMessage()
		{
			var buffer = new MemoryStream();
			new STAR_REQ_TX_SyncUserZoneAndStage().Save(new BinaryWriter(buffer));
			buffer.Position = 0;
			// Bytes of one message type loaded as another must raise XDRException and give no
			// Login.
			Assert.Throws<XDR.XDRException>(() => new STAR_REQ_Login().Load(new BinaryReader(buffer)));
		}
	}
}
