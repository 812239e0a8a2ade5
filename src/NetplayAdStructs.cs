/*
 * Plain data classes with auto-properties: an AdList holds an advert id, its slots and a list of
 * container ints, and each AdStruct describes one slot, including its URLs, position and update
 * time.
 */
using System.Collections.Generic;

  public class AdList
  {
    public int id_advert { get; set; }
    public List<AdStruct> slots { get; set; }
	public List<int> containers { get; set; }
  }
	
  public class AdStruct
  {
	public string slotid { get; set; }
	public bool active { get; set; }
	public string adurl { get; set; }
	public string imgurl { get; set; }
	public string hd { get; set; }
	public float x { get; set; }
	public float y { get; set; }
	public int updatetime { get; set; }
  }
