/*
 * Looks up models by Id in a list. FindById returns the first match, or default when nothing
 * matches or the nullable id is null. FetchById throws a UnityException naming the id when no
 * match is found.
 */
using System.Collections.Generic;
using UnityEngine;
using Model;

public static class IModelListExtension
{
	public static T FindById<T> (this List<T> models, int id) where T : IIdentifiedModel
	{
		return models.Find (m => m.Id == id);
	}

	public static T FindById<T> (this List<T> models, int? id) where T : IIdentifiedModel
	{
		return id != null ? models.FindById ((int)id) : default(T);
	}

	public static T FetchById<T> (this List<T> models, int id) where T : IIdentifiedModel
	{
		var model = models.FindById (id);
		if (model == null) {
			throw new UnityException (id + " not found");
		}

		return model;
	}
}
