/*
 * Atlas manager registered with AbstractManager in the static constructor. Awake publishes the
 * instance through the static Instance property and then calls Init. NewAtlasBehaviour is false
 * for this manager.
 */
using Prime31;
using UnityEngine;

public class CardAtlasManager : AbstractAtlasManager
{
    static CardAtlasManager()
    {
        AbstractManager.initialize(typeof(CardAtlasManager));
    }

    public static CardAtlasManager Instance { get; set; }

    void Awake()
    {
        // Instance is assigned before Init runs. When several objects wake, the last one to wake
        // replaces it.
        Instance = this;
        Init();
    }

    protected override bool NewAtlasBehaviour
    {
        get { return false; }
    }
}
