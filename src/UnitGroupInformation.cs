/*
 * Wraps a list of unit information objects and derives from it lists of configs, entities and
 * models, plus summed and averaged health and cost. Totals and averages read a public field by
 * name through reflection on each model or config, and convert fixed-point values to float.
 */
using System.Collections.Generic;

/// <summary>
/// Contains information about a group of units. Fields in return values are summed or averaged
/// depending on the name of the field.
/// </summary>
public class UnitGroupInformation
{
    public List<UnitInformation> UnitInformations;

    /// <summary>Use this for already-playable units, i.e. hand units</summary>
    public UnitGroupInformation(List<string> unitIds, int level)
    {
        UnitInformations = new List<UnitInformation>();
        foreach(string id in unitIds)
        {
            UnitInformation newInfo = new UnitInformation(id, level);
            UnitInformations.Add(newInfo);
        }
    }

    /// <summary>Use this for units in game</summary>
    public UnitGroupInformation(List<Entity> entities)
    {
        UnitInformations = new List<UnitInformation>();
        foreach(Entity entity in entities)
        {
            UnitInformation newInfo = new UnitInformation(entity);
            UnitInformations.Add(newInfo);
        }
    }

	public UnitGroupInformation(List<UnitInformation> unitInfos)
	{
        // Keeps the caller's list itself, so later changes to that list show up here.
        UnitInformations = unitInfos;
	}

	public List<EntityConfig> EntityConfigs
	{
        get
        {
            List<EntityConfig> configs = new List<EntityConfig>();
            UnitInformations.ForEach(x => configs.Add(x.EntityConfig));
            return configs;
        }
	}
    public List<Entity> EntitiesRepresenting
	{
        get
        {
            List<Entity> entities = new List<Entity>();
            UnitInformations.ForEach(x => entities.Add(x.EntityRepresenting));
            return entities;
        }
	}
    public List<EntityModel> EntityModels
	{
        get
        {
            List<EntityModel> models = new List<EntityModel>();
            // Goes through EntitiesRepresenting, so each read builds two lists.
            EntitiesRepresenting.ForEach(x => models.Add(x.Model));
            return models;
        }
	}

    public int Count
	{
        // Equals the number of unit information entries, counted through a freshly built config
        // list.
        get { return EntityConfigs.Count; }
	}

    #region Entity level properties

    public int TotalHealth
	{
        // Truncated to int: a summed health of 10.7 becomes 10.
        get { return (int)GetSummedValueFromAllEntities("CurrentHealth"); }
	}
    public float AverageHealth
	{
        get { return GetAveragedValueFromAllEntities("CurrentHealth"); }
	}
    #endregion

    #region EntityConfig level properties

    public int TotalCost
	{
        // Truncated to int in the same way as TotalHealth.
        get { return (int)GetSummedValueFromAllConfigs("CPCost");; }
	}
    public float AverageCost
	{
        get { return GetAveragedValueFromAllConfigs("CPCost");; }
	}
    #endregion


    private float GetAveragedValueFromAllEntities(string fieldName)
    {
        return GetAverageValueFromObjects<EntityModel>(fieldName, EntityModels);
    }
    private float GetAveragedValueFromAllConfigs(string fieldName)
    {
        return GetAverageValueFromObjects<EntityConfig>(fieldName, EntityConfigs);
    }
    private float GetSummedValueFromAllEntities(string fieldName)
    {
        return GetSummedValueFromObjects<EntityModel>(fieldName, EntityModels);
    }
    private float GetSummedValueFromAllConfigs(string fieldName)
    {
        return GetSummedValueFromObjects<EntityConfig>(fieldName, EntityConfigs);
    }
    private float GetAverageValueFromObjects<T>(string fieldName, List<T> objects)
    {
        // The sum is divided by the count: values 2, 4 and 9 give 15 / 3 = 5. An empty or null
        // list returns 0.
        float summedValue = GetSummedValueFromObjects(fieldName, objects);
        if(objects != null && objects.Count > 0)
        {
            summedValue /= objects.Count;
        }
        return summedValue;
    }
    private float GetSummedValueFromObjects<T>(string fieldName, List<T> objects)
    {
        float summedValue = 0f;
        if(objects != null && objects.Count > 0)
        {
            // The field is looked up once, on the first element's runtime type, so every element
            // must share it. GetField(string) finds only public fields, and fieldName must name
            // one of them.
            System.Type type = objects[0].GetType();
            System.Reflection.FieldInfo fieldInfo = type.GetField(fieldName);
            foreach(T obj in objects)
            {
                var fieldValueObj = fieldInfo.GetValue(obj);
                // Fixed-point values are converted with AsFloat. Anything else is unboxed with
                // (float), which works only for a boxed float, so the field must be FP or float.
                if(fieldValueObj.GetType() == typeof(TrueSync.FP))
                {
                    TrueSync.FP fpValue = (TrueSync.FP)fieldValueObj;
                    summedValue += fpValue.AsFloat();
                }
                else
                {
                    summedValue += (float)fieldValueObj;
                }
            }
        }
        return summedValue;
    }


}
