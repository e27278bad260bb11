/*
 * Bundles placed facilities and stored facilities with the avatar partial records kept alongside
 * them.
 */
using System.Collections.Generic;

/// <summary>
/// 配置されている施設と在庫されている施設の情報を格納する構造体
/// </summary>
public struct FacilitiesAndStoredFacilities
{
	public FacilityCollection facilities;
	public StoredFacilityCollection storedFacilities;
	public List<AvatarPartial> avatarPartials;
}
