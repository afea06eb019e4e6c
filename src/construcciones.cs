using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
#if urbekSteam
using Steamworks;
#endif
#pragma warning disable 0649



[System.Serializable]
public class construsClasesTodas
{
    public List<string> localVariables;
    public List<string> biomeNames;
    public List<string> pathInfo;
    public List<biomizClass> biomeChange;
    public List<string> buildingCategories;
    public List<string> resources;
    public construsClases[] construs;
    public List<parClases> initialResources;
    public List<parClases> initialStorage;
    public globalVariablesClases[] globalVariables;
    public List<recursoNaturalCla> naturalResources;
    public List<tutorialClase> tutorial;
    public List<tutorialClase> tutorialTrain;
    public List<politicaClase> policies;
    public List<logritoClass> paths;
    public string description;
    public string waterColor;
}
[System.Serializable]
public class construsClases
{
    public string name;
    public string codeName;
    public List<parClases> cost;
    public List<parClases> produces;
    public List<parClases> storage;
    public List<parVarClases> localVariables;
    public List<string> updates;
    public List<string> visualUpdates;
    public List<construRadioClas> buildingsNeeded;
    public List<varsRadio> localVariablesNeeded;
    public List<recursosRadioClas> resourcesNeeded;
    public extraccionClass resourceExtraction;
    public bool buildable;
    public string showBuildable;
    public int distanceToRoad;
    public bool zone;
    public bool line;
    public string root;
    public string category;
    public List<string> models;
    public List<parGlobal> unblock;
    public List<parGlobal> preunblock;
    public List<string> roadModels;
    public List<string> waterModels;
    public List<int> biomeUnable;
    public List<int> biomeAble;
    public bool isRoad;
    public bool noCars;
    public bool isBridge;
    public bool facade;
    public bool byBuilding;
    public bool avoid1x1;
    public bool coastal;
    public int coastalDepth;
    public string text;
    public int drawRange;
    public int drawRange2;
    public bool canWaterRiver;
    public bool canWaterSea;
    public bool canWaterArtificial;
    public bool fastAbandon;
    public List<string> replaces;
    public bool notAvailable;
    public bool mergesRoads;
    public int connexionRange;
    public int maritime;
    public bool riverside;
    public List<string> SE_list;
    public float SE_delay;
    public float SE_probability;
    public string color;
    public int policyLevel;

    public int nGoal;
    public string abandonedModel;
    public bool countsItself;
    public bool facesSun;
    public List<string> updatesFrom;
    public List<string> connectWith;
    public string policyEffect;


    public string cualMod;
    public List<int> mapUnable;
    public List<int> mapAble;


    public bool indestructible;
    public int defenseRange;
    public int defenseStrength;
    public int region;

    public bool actsLikeWater;
    public bool isRail;
    public List<string> trainNeedsConnectTo;
    public string trainBoostsProduction;
    public int stationRange;
    public float trainBonus;
    public int trainLevel;
    public float increasesHappiness;



}
[System.Serializable]
public class globalVariablesClases
{
    public string name;
    public string codeName;
    public string sum;
    public string multiplying;
    public string icon;
    public bool alwaysShow;
}
[System.Serializable]
public class parClases
{
    public string rec;
    public float q;
}
[System.Serializable]
public class parGlobal
{
    public string gloVar;
    public string nBuildings;
    public float q;
}
[System.Serializable]
public class parVarClases
{
    public string locVar;
    public float q;
}
[System.Serializable]
public class construRadioClas
{
    public string building;
    public int radio;
    public int q;
    public bool biggerThan;
    public bool onlyUpdate;
}
[System.Serializable]
public class recursosRadioClas
{
    public string resource;
    public int radio;
    public int q;
    public bool biggerThan;
}
[System.Serializable]
public class varsRadio
{
    public string localVariable;
    public int radio;
    public int q;
    public bool biggerThan;
    public int threshold;
    public bool onlyUpdate;
}
[System.Serializable]
public class extraccionClass
{
    public string resource;
    public float q;
    public int distance;
}
[System.Serializable]
public class nextClase
{
    public bool buildings;
    public bool globalVariable;
    public float q;
    public string type;
    public bool withRiver;
    public bool withWater;
    public bool withSea;
    public bool withSnow;
}
[System.Serializable]
public class tutorialClase
{
    public string text;
    public List<nextClase> next;
    public bool done;
    public string ok;
    public bool clic;
    public string aKey;
    public string point;
}
[System.Serializable]
public class politicaClase
{
    public string name;
    public string codeName;
    public string description;
    public string effectsText;
    public int level;
    public bool activate;
    public List<nextPolitica> effects;
    public List<string> needPolicy;
    public List<string> incompatible;
    public int region;

}
[System.Serializable]
public class nextPolitica
{
    public bool isBuilding;
    public bool isVg;
    public bool isResource;
    public string what;
    public bool addition;
    public float value;
    public string building;
    public bool isProduction;
    public bool isVariable;
    public bool isExploitation;
}
[System.Serializable]
public class parVarClase
{
    public string globalVariable;
    public float q;
}
[System.Serializable]
public class recursoNaturalCla
{
    public string name;
    public string codeName;
    public string resource;
    public float q;
    public bool sparse;
    public bool ground;
    public bool tile;
    public bool regrow;
    public float frequency;
    public int groups;
    public int groupSize;
    public bool indestructible;
    public List<string> models;
    public int biome;
    public bool hideEditor;
    public string color;
    public List<string> SE_list;
    public float SE_probability;
    public Sprite preview;
}
[System.Serializable]
public class logritoClass
{
    public string path;
    public int level;
    public List<logroNecesita> needs;
    public string effect;
    public string effectPost;
}
[System.Serializable]
public class logroNecesita
{
    public bool isBuilding;
    public bool isVg;
    public bool isProduction;
    public string what;
    public float n;
}
[System.Serializable]
public class biomizClass
{
    public string building;
    public string toBuilding;
    public List<int> biomes;
}
