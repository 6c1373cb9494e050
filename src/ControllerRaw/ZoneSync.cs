/*
 * Copies zone records between Conf.Zone and a list of ZoneItem, mapping each item to record
 * TitleInd − 1. Get unpacks PackZoneType and the per-loop settings into the item and its
 * ZoneLoopCollection, and Put packs them back. Put clears the record's description and type byte
 * before writing, so no stale bits remain.
 */
using System;
using System.Text;
using Fiber.Model;
using Fiber.Service;
using Fiber.ModelRaw;

namespace Fiber.ControllerRaw
{
	public class ZoneSync : ISync
    {
		private ItemObservableCollection<ZoneItem> zoneModel;
        private Configuration Conf = Configuration.Instance();

		public ZoneSync(object zoneModel)
		{
			this.zoneModel = zoneModel as ItemObservableCollection<ZoneItem>;
		}
		public void GetBlock()
		{
			foreach(ZoneItem zone in zoneModel) { Get(zone); }
		}
		public void PutBlock()
		{
			foreach(ZoneItem zone in zoneModel) { Put(zone); }
		}
		
		private void Get(ZoneItem zone)
		{
			var i = int.Parse(zone.TitleInd) - 1;
			zone.Active = Conf.Zone[i].ZoneID == Const.ID_ZONE;
			zone.ZonePartIndex = Conf.Zone[i].ZonePartIndex;
			zone.ZoneIndexInPart = Conf.Zone[i].ZoneIndexInPart;
			zone.Description = Encoding.Default.GetString(Conf.Zone[i].ZoneDescript).Trim('\0');
			// PackZoneType holds the zone type in bits 0-1, the pre-type in bits 2-5 and TypeOn
			// minus 1 in bits 6-7. So 0x45 unpacks to type 1, pre-type 1 and TypeOn 2.
			zone.ZoneTypeInd = Conf.Zone[i].PackZoneType & 3;
			zone.ZonePreTypeInd = (Conf.Zone[i].PackZoneType >> 2) & 15;
			zone.TypeOn = (byte)(((Conf.Zone[i].PackZoneType >> 6) & 3) + 1);
			ItemObservableCollection<ZoneLoopItem> zoneLoopCollection = zone.ZoneLoopCollection;

			foreach(ZoneLoopItem l in zoneLoopCollection) { SubGet(l, i); }
		}
		
		private void Put(ZoneItem zone)
		{
			var i = int.Parse(zone.TitleInd) - 1;
			// An inactive zone gets ZoneID 0, so Get reads it back as inactive.
			Conf.Zone[i].ZoneID = zone.Active ? Const.ID_ZONE : (ushort)0;
			Conf.Zone[i].ZonePartIndex = (byte)zone.ZonePartIndex;
			Conf.Zone[i].ZoneIndexInPart = (byte)zone.ZoneIndexInPart;
			Array.Clear(Conf.Zone[i].ZoneDescript, 0, Conf.Zone[i].ZoneDescript.Length);
			byte[] descript = Encoding.Default.GetBytes(zone.Description);
			// The copy length is capped at the buffer size, so a longer description is cut off.
			Array.Copy(descript, Conf.Zone[i].ZoneDescript, Math.Min(descript.Length, Conf.Zone[i].ZoneDescript.Length));
			Conf.Zone[i].PackZoneType = 0;
			Conf.Zone[i].PackZoneType |= (byte)zone.ZoneTypeInd;
			Conf.Zone[i].PackZoneType |= (byte)(zone.ZonePreTypeInd << 2);
			// TypeOn is meant to be 1 to 4. A larger value loses its bits in the byte cast, so
			// TypeOn 5 packs as 0.
			Conf.Zone[i].PackZoneType |= (byte)((zone.TypeOn-1) << 6);
			ItemObservableCollection<ZoneLoopItem> zoneLoopCollection = zone.ZoneLoopCollection;
            foreach(ZoneLoopItem l in zoneLoopCollection) { SubPut(l, i); }
		}
		
		private void SubGet(object obj, int i)
		{
			var loop = obj as ZoneLoopItem ;
			// Loop IDs are 1-based, so j is the loop's index within the zone record.
			var j = loop.ID - 1;
			loop.ZoneTypeLoopItem = Conf.Zone[i].GetType(j).Description(loop.ZoneTypeLoopItems);
		    loop.LoopNum = Conf.Zone[i].GetSensorIdx(j, Conf.Zone[i].GetType(j));
			loop.LoopChan = Conf.Zone[i].GetChanal(j);
			loop.Active = Conf.Zone[i].GetActive(j);
		}
		
		private void SubPut(object  obj, int i)
		{
			var loop = obj as ZoneLoopItem;
			// The type text is mapped back to a TypeLoop through its description, and SetupLoop
			// then stores the type, sensor index and channel.
			Conf.Zone[i].SetupLoop(loop.ID - 1, loop.ZoneTypeLoopItem.GetItemFromDescription<TypeLoop>(), loop.LoopNum, loop.LoopChan);
		}
	}
}
