/*
 * Announcement row subtype that adds no members, so it behaves exactly like AnnouncementItem.
 */
using UnityEngine;

public class AnnouncementImageItem : AnnouncementItem
{
}
