/*
 * A list of AvatarModel with family lookups and orderings. Spouse and parents are looked up by id,
 * filters return new collections of children, siblings, heirs, marriage candidates and couples,
 * and in-place sorts order avatars for work, exploration, birthdays and costume changes. Remove
 * matches by id when there is one, and Add calls it first, so an avatar is never held twice under
 * one id. FindAll is redeclared to return an AvatarCollection, so the Collect methods can chain
 * filters.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Model;

public class AvatarCollection : List<AvatarModel> {
	//---------------------------------------
	public AvatarCollection() {}
	public AvatarCollection( IEnumerable<AvatarModel> models ) : base(models) {}
	/// <summary>
	/// Returns the first avatar flagged IsHead, or null if none is.
	/// </summary>
	public AvatarModel FamilyHead { get { return this.Find(m=>m.IsHead); } }

	// common operations
	//---------------------------------------
	public void Initialize( AvatarModel[] models ) { this.Clear(); this.AddRange(models); }

	/// <summary>
	/// A null model is ignored; an entry with the same id is dropped first, so re-adding an avatar
	/// replaces it and moves it to the end.
	/// </summary>
	public void Add( AvatarModel model ) {
		if( model == null ) return;
		this.Remove(model);
		base.Add(model);
	}
	public void Remove( AvatarModel model ) {
		if( model == null ) return;
		// Every entry sharing the id is removed; only avatars without an id fall back to reference
		// removal.
		if( model.id != null ) {
			this.RemoveAll(m=>m.id==model.id);
		} else {
			base.Remove(model);
		}
	}
	public bool ExistsAvatar( AvatarModel avatar ) {
		// New avatars are reported absent without searching.
		if( avatar.IsNew ) return false;
		return this.Exists(a=>(a.id==avatar.id));
	}

	public AvatarCollection FindAll( Predicate<AvatarModel> match ) {
		return new AvatarCollection(base.FindAll(match));
	}

	public AvatarModel FindByID( int avatarID ) {
		return this.Find(m=>(m.id==avatarID));
	}
	public AvatarModel FindSpouse( AvatarModel model ) {
		if( model.spouseId == null ) return null;
		return this.Find(m=>(m.id==model.spouseId));
	}
	public AvatarModel FindFather( AvatarModel model, bool adoptedIsChild=false ) {
		if( model.fatherId == null ) return null;
		// Unless adoptedIsChild is set, an adopted avatar gets no father even when fatherId is
		// filled.
		if( !adoptedIsChild && model.IsAdopted ) return null;
		return this.Find(m=>(m.id==model.fatherId));
	}
	public AvatarModel FindMother( AvatarModel model, bool adoptedIsChild=false ) {
		if( model.motherId == null ) return null;
		if( !adoptedIsChild && model.IsAdopted ) return null;
		return this.Find(m=>(m.id==model.motherId));
	}

	//---------------------------------------
	public AvatarCollection CollectChildren( AvatarModel model, bool containUnborn=false, bool adoptedIsChild=false ) {
		// A child matches on either parent id; unborn and adopted children are left out unless the
		// flags ask for them.
		return this.FindAll(m=>{
			return ( m.id != null
				&& ( m.fatherId==model.id
				  || m.motherId==model.id )
				&& (containUnborn||m.IsBorn) && (adoptedIsChild||!m.IsAdopted)
			);
		});
	}
	//---------------------------------------
	public AvatarCollection CollectSiblings( AvatarModel model, bool containUnborn=false, bool adoptedIsChild=false ) {
		// Sharing one non-null parent is enough, so half-siblings count; if model itself is
		// adopted and adoptedIsChild is false, nobody matches.
		return this.FindAll(m=>{
			return ( m.id != null
				&& m.id != model.id && (
					( m.fatherId != null && m.fatherId == model.fatherId )
				 || ( m.motherId != null && m.motherId == model.motherId ) )
				&& (containUnborn||m.IsBorn) && (adoptedIsChild||(!model.IsAdopted && !m.IsAdopted))
			);
		});
	}

	//---------------------------------------
	public AvatarCollection CollectInheritable() {
		AvatarModel head = this.FamilyHead;
		// Candidates are workable avatars other than the head, taken in priority order: children,
		// then spouses, then siblings, else all candidates.
		AvatarCollection collection = this.FindAll(m=>(m.id!=head.id&&m.Workable));
		AvatarCollection children = collection.FindAll(m=>m.IsChildOf(head));
		if( children.Count > 0 ) return children;
		AvatarCollection spouses = collection.FindAll(m=>m.IsSpouseOf(head));
		if( spouses.Count > 0 ) return spouses;
		AvatarCollection siblings = collection.FindAll(m=>m.IsSiblingOf(head));
		if( siblings.Count > 0 ) return siblings;
		return collection;
	}

	//---------------------------------------
	public AvatarCollection CollectAbleToGoOut( ProposalCollection pc ) {
		// Works on a copy so this collection keeps its order.
		AvatarCollection collection = new AvatarCollection(this);
		collection.RemoveAll(m=>!m.CanBeginWork);
		// Remove avatar having any hesitant proposal.
		collection.RemoveAll(m=>pc.Received.Exists(p=>p.toAvatarId==m.id&&p.Hesitant));
		// Remove avatar having any rejected proposal.
		collection.RemoveAll(m=>pc.Sent.Exists(p=>p.fromAvatarId==m.id&&p.Rejected));

		// for free(not proposing).
		AvatarCollection free = collection.FindAll(m=>(m.Age>=18&&!m.IsMarried&&!pc.Proposing(m)));
		// Each group is removed from the pool after it is taken, so no avatar lands in two groups.
		collection.RemoveAll(m=>free.Contains(m));
		// Youngest first: ages 25 and 19 come out as 19, 25.
		free.Sort( (l,r)=>(l.Age-r.Age) );
		// for proposing
		AvatarCollection proposing = collection.FindAll(m=>(m.Age>=18&&!m.IsMarried&&pc.Proposing(m)));
		collection.RemoveAll(m=>proposing.Contains(m));
		proposing.Sort( (l,r)=>(l.Age-r.Age) );
		// adult and married
		AvatarCollection married = collection.FindAll(m=>(m.Age>=18&&m.IsMarried));
		collection.RemoveAll(m=>married.Contains(m));
		married.Sort( (l,r)=>(l.Age-r.Age) );
		// for baby and pregnant
		AvatarCollection baby = collection;
		// What is left is everyone under 18, sorted oldest first, the reverse of the adult groups.
		baby.Sort( (l,r)=>(r.Age-l.Age) );

		// combine collections.
		AvatarCollection ret = new AvatarCollection();
		ret.AddRange(free);
		ret.AddRange(proposing);
		ret.AddRange(married);
		ret.AddRange(baby);
		return ret;
	}

	//---------------------------------------
	public AvatarCollection CollectMarriageable( ProposalCollection pc ) {
		// Avatars able to marry, minus those with a proposal under way or a hesitant one.
		AvatarCollection collection = this.FindAll(m=>m.CanMarry);
		collection.RemoveAll(a=>pc.Proposing(a));
		collection.RemoveAll(a=>pc.Hesitant(a));
		return collection;
	}

	//---------------------------------------
	public List<AvatarCouple> CollectCouples() {
		List<AvatarCouple> couples = new List<AvatarCouple>();
		// One couple per married male whose spouse is in this collection; a spouse missing from it
		// means no couple for him.
		List<AvatarModel> husbands = this.FindAll(m=>(m.IsMale&&m.IsMarried));
		foreach( AvatarModel avatar in husbands ) {
			AvatarModel spouse = this.FindSpouse(avatar);
			if( spouse != null ) {
				couples.Add(new AvatarCouple(){husband=avatar,wife=spouse});
			}
		}
		return couples;
	}

	//---------------------------------------
	public List<AvatarModel> CollectForChangeCostume() {
		// Copy without babies, sorted so default-costume avatars come first.
		AvatarCollection models = new AvatarCollection(this);

		// remove baby model.
		models.RemoveAll(m=>m.IsBaby);

		// sort models for change costume.
		models.SortForCostumeChange();

		return models;
	}

	//---------------------------------------
	public void SortForWork( MstFacility facility ) {
		// sort by available workload and intelligence.
		this.Sort( (a,b)=>{
			// Most available workload first; ties go to higher intelligence.
			int ret = (b.AvailableWorkload() - a.AvailableWorkload());
			if( ret != 0 ) return ret;
			return (b.ability.intelligence - a.ability.intelligence);
		} );

		List<AvatarModel> exploreActors = new List<AvatarModel>();
		List<AvatarModel> others = new List<AvatarModel>();
		List<AvatarModel> tireds = new List<AvatarModel>();
		List<AvatarModel> rutted = new List<AvatarModel>();
		// Each avatar goes to the first bucket it fits, and keeps its sorted order within that
		// bucket.
		foreach( AvatarModel model in this ) {
			// An avatar with a null id is looked up under 0.
			AvatarControl control = AvatarManager.Avatars.FindByID(model.id??0);
			if( model.AvailableWorkload() <= 0 ) {
				tireds.Add(model);
			} else if( control != null && control.Facility != null && control.Facility.MstData.Category == FacilityCategory.Field ) {
				exploreActors.Add(model);
			} else if( !model.IsStuckInARutAt(facility) ) {
				others.Add(model);
			} else {
				rutted.Add(model);
			}
		}

		// Remake model collection.
		this.Clear();

		// Final order: avatars at a Field facility, others, tired ones, then those in a rut at
		// this facility.
		this.AddRange(exploreActors);
		this.AddRange(others);
		this.AddRange(tireds);
		this.AddRange(rutted);
	}
	public void SortForExplore( FacilityCategory category ) {
		this.Sort( (a,b)=>{
			int ret = 0;
			// Categories other than Mine, Mountain and Sea skip the skill key and start at
			// workload.
			switch( category ) {
			case FacilityCategory.Mine:
				ret = (b.skill.MiningLevel - a.skill.MiningLevel);
				break;
			case FacilityCategory.Mountain:
				ret = (b.skill.HuntingLevel - a.skill.HuntingLevel);
				break;
			case FacilityCategory.Sea:
				ret = (b.skill.FishingLevel - a.skill.FishingLevel);
				break;
			}
			if( ret != 0 ) return ret;

			// Unlike SortForWork, ties go to lower workload and then lower intelligence first.
			ret = (a.AvailableWorkload() - b.AvailableWorkload());
			if( ret != 0 ) return ret;
			return (a.ability.intelligence - b.ability.intelligence);
		} );
	}
	private void SortForCostumeChange() {
		this.Sort( (a,b)=>{
			// Two default-costume avatars order by age, younger first.
			if( a.costume.Mst.IsDefaultCostume && b.costume.Mst.IsDefaultCostume ) {
				int age = a.Age;
				return age.CompareTo(b.Age);
			}
			// A default costume sorts ahead of a non-default one; two non-defaults also order by
			// age.
			if( b.costume.Mst.IsDefaultCostume ) return 1;
			if( a.costume.Mst.IsDefaultCostume ) return -1;
			return a.Age.CompareTo(b.Age);
		});
	}

	//---------------------------------------
	public void SortBirthday( bool descendOrder=true ) {
		if( descendOrder ) {
			this.Sort( (l,r)=>{
				int ret = (r.birthday.CompareTo(l.birthday));
				// Equal birthdays: higher id first, and a null id counts as int.MaxValue so it
				// leads.
				if( ret == 0 ) ret = (r.id??int.MaxValue) - (l.id??int.MaxValue);
				return ret;
			} );
		} else {
			this.Sort( (l,r)=>{
				int ret = (l.birthday.CompareTo(r.birthday));
				// In ascending order a null id counts as 0, so it again leads among equal
				// birthdays.
				if( ret == 0 ) ret = (l.id??0) - (r.id??0);
				return ret;
			} );
		}
	}

	//---------------------------------------
	public void HeadToFirst() {
		AvatarModel head = this.FamilyHead;
		if( head == null ) return;
		// Moves the head to index 0, leaving others in their order.
		this.Remove(head);
		this.Insert(0,head);
	}
}
