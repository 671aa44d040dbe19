/*
 * Maps transceiver names to numeric IDs and turns a slice of that table into the choices offered
 * by a property drop-down. TransceiverOption passes an index range of TxidList to TransceiverList,
 * which copies the names in that range into its own list. GetStandardValues then returns those
 * names as the standard values. NameIDList.GetID and GetName convert between a chosen name and its
 * ID by linear search, and the first match wins.
 */
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace Garmetec.OpenLDV.ControlPanel
{
	#region "internal class TransceiverOption"

	internal class TransceiverOption
	{
		public const int TXID_PL20C = 16;
		public const int TXID_PL20N = 17;
		public const int TXIDCUSTOM = 30;
		private TransceiverList	txList;

		/// <summary>
		/// startIdx and endIdx are inclusive indexes into list; for example, 0 and 1 on TxidList
		/// give PL-20C and PL-20N.
		/// </summary>
		public TransceiverOption(NameIDList[] list, int startIdx, int endIdx)
		{
			txList = new TransceiverList(list, startIdx, endIdx);
		}
		
		public TransceiverOption(string transceiverStr)
		{
			txList = new TransceiverList(transceiverStr);
		}

		//TXIDCUSTOM can be reserved for custom transceiver

		public static NameIDList[] TxidList = {	new NameIDList("PL-20C",		TXID_PL20C),
												new NameIDList("PL-20N",		TXID_PL20N),
												new NameIDList("PL-20A",		15),
												new NameIDList("PL-10",			9),
												new NameIDList("PL-30",			18),
												new NameIDList("FT-10",			4),
												new NameIDList("TP-485/625",	10),
												new NameIDList("TP-485/1250",	11),
												new NameIDList("TP-485/78",		12),
												new NameIDList("TP-485/39",		5),
												new NameIDList("TP-78K",		1),
												new NameIDList("TP-1250",		3),
												new NameIDList("Custom",		TXIDCUSTOM),
												new NameIDList("Unknown",		0),
											  };
	}
	#endregion

	#region "internal class NameIDList"

	internal class NameIDList
	{
		public	string	Name;
		public	int		ID;

		public NameIDList(string name, int id)
		{
			this.Name = name;
			this.ID = id;
		}

		/// <summary>
		/// Matching uses case-sensitive string equality. A name that is not in the list gives 0,
		/// which is the ID of "Unknown" in TxidList.
		/// </summary>
		public static int GetID(string txName, NameIDList[] list)
		{
			int ret = 0;
			for(int i = 0; i <= list.GetUpperBound(0); i++)
			{
				if(list[i].Name == txName)
				{
					ret = list[i].ID;
					break;
				}
			}
			return ret;
		}

		/// <summary>
		/// If no entry has iTXID, the result is "Unknown".
		/// </summary>
		public static string GetName(int iTXID, NameIDList[] list)
		{
			string ret = "Unknown";
			for(int i = 0; i <= list.GetUpperBound(0); i++)
			{
				if(list[i].ID == iTXID)
				{
					ret = list[i].Name;
					break;
				}
			}
			return ret;
		}
	}
	#endregion
	
	#region "class TransceiverList"
	internal class TransceiverList : StringListConverter
	{
		/// <summary>
		/// The `new` modifier hides the base class member of the same name, so GetStandardValues
		/// reads this field.
		/// </summary>
		public new ArrayList listValues;

		public TransceiverList() : base()
		{
		}
		
		public TransceiverList(ArrayList list) : base()
		{
		}
		
		public TransceiverList(string listValue) : base()
		{
		}

		public TransceiverList(NameIDList[] list, int startIdx, int endIdx) : base()
		{
			ArrayList  arrayList = new ArrayList();

			// If startIdx is greater than endIdx, the list is empty. An endIdx at or past
			// list.Length throws IndexOutOfRangeException.
			for(int i = startIdx; i <= endIdx; i++)
			{
				arrayList.Add(list[i].Name);
			}
			// Each list keeps its own range, so drop-downs built from different ranges keep
			// their own choices.
			listValues = arrayList;
		}

		/// <summary>
		/// Gives the drop-down this list's choices.
		/// </summary>
		public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{				
			return new TypeConverter.StandardValuesCollection(listValues);
		}
	}
		

	#endregion

}
