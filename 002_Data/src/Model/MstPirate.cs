/*
 * Wraps a pirate master record and its crew. The crew wrappers are built once in the constructor,
 * and every read of PirateMembers returns that same list instance.
 */
using System.Collections.Generic;
using System.Linq;

namespace Model
{
	public class MstPirate : IIdentifiedModel
	{
		Data.MstPirate data;
		List<MstPirateMember> pirateMembers = new List<MstPirateMember>();

		public MstPirate(Data.MstPirate data)
		{
			this.data = data;
			// Replaces the empty list from the field initializer with one wrapper per crew record,
			// kept in data order.
			pirateMembers = data.pirateMembers.Select(p => new MstPirateMember(p)).ToList();
		}

		public int Id
		{
			get
			{
				return data.id;
			}
		}

		public int ShipDurability {
			get {
				return data.shipDurability;
			}
		}

		public int ShipVelocity {
			get {
				return data.shipVelocity;
			}
		}

		public List<MstPirateMember> PirateMembers {
			get {
				return pirateMembers;
			}
		}
	}

	/// <summary>
	/// Read-only view over one crew member's four stats and name.
	/// </summary>
	public class MstPirateMember
	{
		Data.MstPirateMember data;

		public MstPirateMember(Data.MstPirateMember data)
		{
			this.data = data;
		}

		public int Personality {
			get {
				return data.personality;
			}
		}

		public int Intelligence {
			get {
				return data.intelligence;
			}
		}

		public int Vitality {
			get {
				return data.vitality;
			}
		}

		public int Charm {
			get {
				return data.charm;
			}
		}

		public string Name {
			get {
				return data.name;
			}
		}
	}
}
