/*
 * Keeps a static stack of blocking layers: Show instantiates a prefab loaded from Resources by
 * name, Awake pushes each instance, and Remove destroys the newest one, immediately or after a
 * delay.
 */
using System.Collections.Generic;
using UnityEngine;

public class BlockLayer : MonoBehaviour
{

    #region Singleton

    static List<BlockLayer> blocks = new List<BlockLayer>();
    private void Awake()
    {
        blocks.Add(this);
    }

    public static void Show(string name= "BlockLayer2")
    {
        BlockLayer prefab = Resources.Load<BlockLayer>(name);
        Instantiate<BlockLayer>(prefab);
    }

    public static void Remove(float delay = 0)
    {
        if (blocks!=null && blocks.Count > 0)
        {
            BlockLayer block = blocks[blocks.Count - 1];
            if (block != null)
            {
                // Popped before Destroy so that, with a delay, the next Remove already targets the
                // layer below.
                blocks.RemoveAt(blocks.Count - 1);
                if (delay > 0)
                {
                    Destroy(block.gameObject, delay);
                }
                else
                    Destroy(block.gameObject);
            }
        }
    }
    #endregion
}
