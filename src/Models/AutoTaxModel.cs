/*
 * Holds one imported estimate: the vehicle, the rates, and lists of spare parts and labour items.
 * All are public fields with no validation.
 */
using System.Collections.Generic;

namespace SelviRex.Models
{
public class AutoTaxSparePart
{
public string Name;
public double Price;
public bool IsPaint;
public string TechnicalUnit;
}

public class AutoTaxLabour
{
public string Name;
public double TotalPrice;
public bool IsPaint;
public bool IsPriceEnteredDirectly;
public string TechnicalUnit;
public double NumberOfUnits;
public double NumberOfHours;
public string Rate;
}

public class AutoTaxModel
{
public Vehicle VehicleInfo;
public double Rate1;
public double Rate2;
public double Rate3;
public double RatePaint;
public double RateNumberOfWuForHour;

public List<AutoTaxSparePart> SpareParts;
public List<AutoTaxLabour> Labours;

/// <summary>
/// Both lists start empty so callers can add items directly. VehicleInfo stays null until it is
/// assigned.
/// </summary>
public AutoTaxModel()
{
this.SpareParts = new List<AutoTaxSparePart>();
this.Labours = new List<AutoTaxLabour>();
}
}
}
