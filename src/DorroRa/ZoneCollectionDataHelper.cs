/*
 * Returns the player's completion record for a zone collection, creating, adding and saving one on
 * first lookup, and derives a collection's sequence number from its id.
 */
namespace DorroRa
{
	public static class ZoneCollectionDataHelper
	{
		public static Repository.CompletedCollection GetZoneCollection( int collectionID )
		{
			var config = Config.Game.ZoneCollectionTable.find( collectionID );
			if ( config == null )
				return null;

			var ctx = GameDataHelper.GetActiveContext();
			if ( ctx == null )
				return null;

			var data = ctx.find_collection ( config );
			if ( data == null )
			{
				// A record made here has its type set to the requested collection id before being
				// added and saved.
				var completedCollection = new Repository.CompletedCollection(config);
				completedCollection.type = collectionID;
			    data = completedCollection;
				ctx.completed_collections.Add ( data );
				Repository.Data.save ();
			}
			return data;
		}

		public static int GetZoneCollectionSeq( int collectionId )
		{
			// The sequence is the id's last three digits, so 3012 gives 12.
			return collectionId % 1000;
		}
	}
}
