/*
 * Holds a user's notification preferences, which are an on/off flag for each notification Type
 * plus silent-mode settings, all stored in one Data.Notification. The constructor builds typeDict,
 * which routes Set and Check for each Type to the matching field of data. UpdateNotification sends
 * data and those entries to NotificationApi. The comparison helpers test two models for matching
 * settings. CheckSilentTime uses the global user's settings to decide whether a notification fired
 * some seconds from now falls in the silent hours.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using Data;
using UniLinq;
using UniRx.Triggers;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Networking;

public class NotificationModel
{
	/// <summary>
	/// EqualsAllTypes walks the values 0 to TypeCount-1 as integers, so TypeCount must stay last
	/// with no gaps before it, and every member before it needs a typeDict entry or Check throws.
	/// </summary>
	public enum Type : int
	{
		Information,
		Birth,
		FacilityBuilt,
		KingOrder,
		PrincessOrder,
		Cart,
		School,
		VoyageEvent,
		VoyageArrival,
		VoyageImpossible,
		Mine,
		Mountain,
		Sea,
		Parade,
		Ship,
		Exam,
		Graduate,
		Nursery,
		Tutor,
		TreeFacility,
		Crops,
		Egg,
		Milk,
		Wool,
		Manufacturer,

		TypeCount
	}

	public const int ParadeNotificationID = 2000;
	public const int NurseryNotificationID = 3000;
	public const int TutorNotificationID = 4000;
	public const int ExamEndNotificationID = 5000;
	public const int GraduateNotificationID = 6000;
	public const int CropsNotificationID = 7000;
	public const int TreeFacilityNotificationID = 8000;
	public const int ManufacturerNotificationID = 9000;
	public const int HarborNotificationID = 10000;
	public const int MineNotificationID = 11000;
	public const int MountainNotificationID = 12000;
	public const int SeaNotificationID = 13000;
	public const int EggNotificationID = 14000;
	public const int MilkNotificationID = 15000;
	public const int WoolNotificationID = 16000;

	private Data.Notification data;
	/// <summary>
	/// Maps each Type to its key string and a getter and setter pair over the matching field of
	/// data. The lambdas read this.data, so each instance builds its own dictionary.
	/// </summary>
	private Dictionary<Type, NotificationParam> typeDict = new Dictionary<Type, NotificationParam>();

	public NotificationModel(Data.Notification data)
	{
		this.data = data;

		this.typeDict.Clear();
		// Add throws on a duplicate Type, so each Type can be registered only once. Each key is
		// the lowercase, underscore-separated form of its Type.
		this.typeDict.Add(Type.Information, new NotificationParam { key = "information", setter = f => this.data.information = f, getter = () => this.data.information });
		this.typeDict.Add(Type.Birth, new NotificationParam { key = "birth", setter = f => this.data.birth = f, getter = () => this.data.birth });
		this.typeDict.Add(Type.FacilityBuilt, new NotificationParam { key = "facility_built", setter = f => this.data.facilityBuilt = f, getter = () => this.data.facilityBuilt });
		this.typeDict.Add(Type.KingOrder, new NotificationParam { key = "king_order", setter = f => this.data.kingOrder = f, getter = () => this.data.kingOrder });
		this.typeDict.Add(Type.PrincessOrder, new NotificationParam { key = "princess_order", setter = f => this.data.princessOrder = f, getter = () => this.data.princessOrder });
		this.typeDict.Add(Type.Cart, new NotificationParam { key = "cart", setter = f => this.data.cart = f, getter = () => this.data.cart });
		this.typeDict.Add(Type.School, new NotificationParam { key = "school", setter = f => this.data.school = f, getter = () => this.data.school });
		this.typeDict.Add(Type.VoyageEvent, new NotificationParam { key = "voyage_event", setter = f => this.data.voyageEvent = f, getter = () => this.data.voyageEvent });
		this.typeDict.Add(Type.VoyageArrival, new NotificationParam { key = "voyage_arrival", setter = f => this.data.voyageArrival = f, getter = () => this.data.voyageArrival });
        this.typeDict.Add(Type.VoyageImpossible, new NotificationParam { key = "voyage_impossible", setter = f => this.data.voyageImpossible = f, getter = () => this.data.voyageImpossible });
		this.typeDict.Add(Type.Mine, new NotificationParam { key = "mine", setter = f => this.data.mine = f, getter = () => this.data.mine });
		this.typeDict.Add(Type.Mountain, new NotificationParam { key = "mountain", setter = f => this.data.mountain = f, getter = () => this.data.mountain });
		this.typeDict.Add(Type.Sea, new NotificationParam { key = "sea", setter = f => this.data.sea = f, getter = () => this.data.sea });
		this.typeDict.Add(Type.Parade, new NotificationParam { key = "parade", setter = f => this.data.parade = f, getter = () => this.data.parade });
        this.typeDict.Add(Type.Ship, new NotificationParam { key = "ship", setter = f => this.data.ship = f, getter = () => this.data.ship });
		this.typeDict.Add(Type.Exam, new NotificationParam { key = "exam", setter = f => this.data.exam = f, getter = () => this.data.exam });
		this.typeDict.Add(Type.Graduate, new NotificationParam { key = "graduate", setter = f => this.data.graduate = f, getter = () => this.data.graduate });
		this.typeDict.Add(Type.Nursery, new NotificationParam { key = "nursery", setter = f => this.data.nursery = f, getter = () => this.data.nursery });
		this.typeDict.Add(Type.Tutor, new NotificationParam { key = "tutor", setter = f => this.data.tutor = f, getter = () => this.data.tutor });
		this.typeDict.Add(Type.TreeFacility, new NotificationParam { key = "tree_facility", setter = f => this.data.treeFacility = f, getter = () => this.data.treeFacility });
		this.typeDict.Add(Type.Crops, new NotificationParam { key = "crops", setter = f => this.data.crops = f, getter = () => this.data.crops });
		this.typeDict.Add(Type.Egg, new NotificationParam { key = "egg", setter = f => this.data.egg = f, getter = () => this.data.egg });
		this.typeDict.Add(Type.Milk, new NotificationParam { key = "milk", setter = f => this.data.milk = f, getter = () => this.data.milk });
		this.typeDict.Add(Type.Wool, new NotificationParam { key = "wool", setter = f => this.data.wool = f, getter = () => this.data.wool });
		this.typeDict.Add(Type.Manufacturer, new NotificationParam { key = "manufacturer", setter = f => this.data.manufacturer = f, getter = () => this.data.manufacturer });
	}

    /// <summary>
    /// Builds a fresh typeDict around other's data instead of sharing other's dictionary, so the
    /// accessors close over the new instance.
    /// </summary>
    public NotificationModel(NotificationModel other)
        : this(other.data)
    {
    }

    public bool SilentFlg
    {
        get
        {
            return this.data.silentFlg;
        }
        set
        {
            this.data.silentFlg = value;
        }
    }
    /// <summary>
    /// Hours are compared with GameTime.Hour in CheckSilentTime. A start hour not below the end
    /// hour means the window wraps past midnight.
    /// </summary>
    public int SilentStartHour
    {
        get
        {
            return this.data.silentStartHour;
        }
        set
        {
            this.data.silentStartHour = value;
        }
    }
    public int SilentEndHour
    {
        get
        {
            return this.data.silentEndHour;
        }
        set
        {
            this.data.silentEndHour = value;
        }
    }

    /// <summary>
    /// ToList takes the entries in the dictionary's enumeration order at call time. The returned
    /// promise is the one the API call produces.
    /// </summary>
    public UniPromise.Promise<UniRx.Unit> UpdateNotification()
    {
        return Api.NotificationApi.UpdateNotification(this.data, this.typeDict.Values.ToList());
    }

	/// <summary>
	/// Writes through the registered setter, so the change lands in data. An unregistered Type
	/// throws before anything is written.
	/// </summary>
	public void Set(Type type, bool value)
	{
		if (!typeDict.ContainsKey(type))
		{
			throw new System.Exception("コンストラクタに登録されてない");
		}

		typeDict[type].setter(value);
	}

	/// <summary>
	/// Reads the live field through the registered getter. An unregistered Type throws.
	/// </summary>
	public bool Check(Type type)
	{
		if (!typeDict.ContainsKey(type))
		{
			throw new System.Exception("コンストラクタに登録されてない");
		}

		return typeDict[type].getter();
	}

    /// <summary>
    /// 期間(SilentFlg, SilentStartHour, SilentEndHour)が一致していればtrue
    /// </summary>
    public bool EqualsSilentSettings(NotificationModel other)
    {
        // SilentFlgがfalseのものは未設定とみなして同一視する
        if (!this.SilentFlg && !other.SilentFlg)
        {
            // For example, two disabled models with hours 22–6 and 0–8 count as equal, because the
            // hours are ignored.
            return true;
        }

        // SilentFlgが同じであり、SilentStartHourとSilentEndHourが同じならば同一とみなす
        if (this.SilentFlg == other.SilentFlg &&
            this.SilentStartHour == other.SilentStartHour && this.SilentEndHour == other.SilentEndHour)
        {
            return true;
        }
        // Reached when one flag is on and the other off, or when both are on but either hour
        // differs.
        return false;
    }

    /// <summary>
    /// 全ての通知条件が一致していればtrue
    /// </summary>
    public bool EqualsAllTypes(NotificationModel other)
    {
        for (int i = 0; i < (int)Type.TypeCount; ++i)
        {
            Type type = (Type)i;
            // Check throws if a Type is missing from either model, so this comparison needs every
            // Type registered in both.
            if (this.Check(type) != other.Check(type))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// 指定したメッセージが再生される時に通知発火を抑制すべきか
    /// 返り値がtrueの時は通知発火を抑制する
    /// </summary>
    public static bool CheckSilentTime(int emitScheduleSecond)
    {
        //サイレントモード設定
        if (!Game.User.notification.SilentFlg)
        {
            // With silent mode off, nothing is suppressed, whatever the hours are.
            return false;
        }
        int startHour = Game.User.notification.SilentStartHour;
        int endHour = Game.User.notification.SilentEndHour;
        int curHour;
        {
            GameTime gameTime = GameTime.Now;
            // The hour tested is the one at which the notification would fire, emitScheduleSecond
            // seconds after now.
            curHour = gameTime.AddSeconds(emitScheduleSecond).Hour;
        }
        if (startHour < endHour)
        {
            // Example: start 1 and end 7 suppress hours 1 through 6, but hour 7 is not silent.
            return startHour <= curHour && curHour < endHour;
        }
        else
        {
            // Example: start 22 and end 6 suppress 22, 23 and 0 to 5. When start equals end, the
            // excluded range is empty, so every hour is silent.
            return !(endHour <= curHour && curHour < startHour);
        }
    }
}
