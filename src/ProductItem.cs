/// <summary>
/// Credits a bought product to Game and saves. Gold and MaxLife items add num. Any other type is
/// read as a gift pack string, from which the gold, the first pop count and the first tool count
/// are applied.
/// </summary>
public class ProductItem
{
	public static void buyToUpdateClient(string productId)
	{
		// An id missing from storeItems throws KeyNotFoundException.
		StoreItem item = Game.Instance.storeItems[productId];
		if (item.type == StoreItem.StoreType.Gold) {
			Game.Instance.gold.change(item.num);
		} else if (item.type == StoreItem.StoreType.MaxLife) {
			Game.Instance.maxlife.change(item.num);
		} else {
			// A gift pack: "type,title,gold,six pops,four tools", as RechargePanelScript reads it.
			string pack = Game.Instance.libao18;
			if (productId == "xc_libao1") {
				pack = Game.Instance.libao1;
			} else if (productId == "xc_libao12") {
				string[] gifts = Game.Instance.todaygift.Split(";".ToCharArray());
				// Fields 1 and 2 of todaygift get a leading "1," so the pack indices below line
				// up: "x;A;B" gives "1,A,B".
				pack = "1," + gifts[1] + "," + gifts[2];
			}
			string[] datas = pack.Split(",".ToCharArray());
			// Index 2 is gold, 3 the first of six pops and 9 the first of four tools; the other
			// pops and tools are not applied.
			Game.Instance.gold.change(int.Parse(datas[2]));
			Game.Instance.changeLingZhu(int.Parse(datas[3]));
			Game.Instance.changeDJ(int.Parse(datas[9]));
			// Only this pack clears firstRecharge, although any unmatched product id also receives
			// the libao18 pack.
			if (productId == "xc_libao18") {
				Game.Instance.firstRecharge = "0";
			}
		}
		Game.Instance.save();
	}
}
