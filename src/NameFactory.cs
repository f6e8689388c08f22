/*
 * Loads a names XML resource once in the static constructor and caches one node per name category.
 * GenerateName then returns the text of a random child of the requested category's node. Clear
 * drops every cached reference.
 */
using UnityEngine;
using System.Xml;


/// <summary>
/// TOTAL and OTHER have no XML section, and GenerateName returns the fixed string "Other" for them.
/// </summary>
public enum NameType {
    HEROFIRST,
    HEROFIRSTFEMALE,
    HEROLAST,
    BOSSMONSTER,
    FINALBOSS,
    TOTAL,
    OTHER
}

public static class NameFactory {

    private static XmlDocument _xmlNamesRaw;
    private static XmlNode _root;

    private static XmlNode _xmlHeroFirst;
    private static XmlNode _xmlHeroFirstFemale;
    private static XmlNode _xmlHeroLast;
    private static XmlNode _xmlBossMonster;
    private static XmlNode _xmlFinalBoss;

    static NameFactory(){
        // Runs once before the class is first used. It expects a TextAsset at data/xml/names in a
        // Resources folder, with a root element holding child elements named after the categories.
        TextAsset namesAsset = (TextAsset)Resources.Load("data/xml/names");
        _xmlNamesRaw = new XmlDocument();
        _xmlNamesRaw.LoadXml(namesAsset.text);
        _root = _xmlNamesRaw.DocumentElement;

        _xmlHeroFirst = _root.SelectSingleNode("HEROFIRST");
        _xmlHeroFirstFemale = _root.SelectSingleNode("HEROFIRSTFEMALE");
        _xmlHeroLast = _root.SelectSingleNode("HEROLAST");
        _xmlBossMonster = _root.SelectSingleNode("BOSSMONSTER");
        _xmlFinalBoss = _root.SelectSingleNode("FINALBOSS");
    }
    public static string GenerateName(NameType type){

        switch (type){
            case NameType.HEROFIRST:
                // Random.Range with int arguments excludes the upper bound, so four child nodes
                // give an index from 0 to 3.
                return _xmlHeroFirst.ChildNodes[Random.Range(0, _xmlHeroFirst.ChildNodes.Count)].InnerText;
            case NameType.HEROFIRSTFEMALE:
                return _xmlHeroFirstFemale.ChildNodes[Random.Range(0, _xmlHeroFirstFemale.ChildNodes.Count)].InnerText;
            case NameType.HEROLAST:
                return _xmlHeroLast.ChildNodes[Random.Range(0, _xmlHeroLast.ChildNodes.Count)].InnerText;
            case NameType.BOSSMONSTER:
                return _xmlBossMonster.ChildNodes[Random.Range(0, _xmlBossMonster.ChildNodes.Count)].InnerText;
            case NameType.FINALBOSS:
                return _xmlFinalBoss.ChildNodes[Random.Range(0, _xmlFinalBoss.ChildNodes.Count)].InnerText;
            default:
                       return "Other";
        }

    }

    /// <summary>
    /// Releases the parsed document and cached nodes, and the static constructor does not run again
    /// to reload them.
    /// </summary>
    public static void Clear(){
        _xmlNamesRaw = null;
        _root = null;
        _xmlHeroFirst = null;
        _xmlHeroFirstFemale = null;
        _xmlHeroLast = null;
        _xmlBossMonster = null;
        _xmlFinalBoss = null;
    }
}
