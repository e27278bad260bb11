/*
 * Pairs one color's amount record for a costume with its master color. The list constructor finds
 * the master color by data.mstCostumeColorId and throws if none matches. Amount changes are
 * written into the wrapped record and clamped to 0..AmountMax. Clone passes the same record and
 * master color to the second constructor.
 */
using UnityEngine;
using System;
using Data;
using Model;
using System.Collections.Generic;

public class CostumeItemColorModel
{
    const int AmountMax = 999999999;

    CostumeItemColor data;

    public CostumeItemColorModel(CostumeItemColor data, List<Model.MstCostumeColor> mstCostumeColors)
    {
        this.data = data;
        var mstCostumeColor = mstCostumeColors.Find(c => c.Id == data.mstCostumeColorId);
        if (mstCostumeColor == null) { throw new System.Exception("Invalid Costume Color"); }
        MstCostumeColor = mstCostumeColor;
    }

    public CostumeItemColorModel(CostumeItemColor data, Model.MstCostumeColor mstCostumeColor)
    {
        this.data = data;
        MstCostumeColor = mstCostumeColor;
    }

    public Model.MstCostumeColor MstCostumeColor { get; private set; }

    public int Amount { get { return data.amount; } }

    public CostumeItemColorModel Clone()
    {
        return new CostumeItemColorModel(data, MstCostumeColor);
    }

    public void IncreaseAmount(int amount)
    {
        // Amount 5 decreased by 8 ends at 0, not -3.
        data.amount = Mathf.Clamp(data.amount + amount, 0, AmountMax);
    }

    public void DecreaseAmount(int amount)
    {
        IncreaseAmount(-amount);
    }
}
