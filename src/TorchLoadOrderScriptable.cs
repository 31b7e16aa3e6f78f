/*
 * Stores an ordered list of torch loader assets that can be reordered in the inspector.
 */
using UnityEngine;
using Malee;
using System;

[Serializable]
public class TorchList : ReorderableArray<TorchLoadScriptable> { };

public class TorchLoadOrderScriptable : ScriptableObject {

    [Reorderable]
    public TorchList torchList;
}
