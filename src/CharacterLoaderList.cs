/*
 * Stores an ordered list of character loader assets that can be reordered in the inspector.
 */
using Malee;
using System;
using UnityEngine;

[Serializable]
public class CharList : ReorderableArray<CharacterLoaderScriptable> { };

public class CharacterLoadOrderScriptable : ScriptableObject {

    [Reorderable]
    public CharList charList;
}
