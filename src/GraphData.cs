using System;
using System.Collections.Generic;
using UnityEngine;

#pragma warning disable 0219
#pragma warning disable 0414

[System.Serializable]
internal class GraphData
{
    public string name;
    public Color color;
    public bool visible;
    public bool doubleSigned;
    /// <summary>
    /// Drawing style: 0 is a line, 1 a step, 2 an impulse.
    /// </summary>
    public int lineType;        // 0=line, 1=step, 2=impulse
    public int lineTypeData;    // each line can have its own metadata for its own type 

    /// <summary>
    /// Samples are queued in arrival order, so the oldest sample can be dropped first.
    /// </summary>
    public Queue<Vector2> Data;
    public float lastValue;

}
