using System.Collections.Generic;

/// <summary>
/// Value type: a copy has its own textName, but copies share the same lists.
/// </summary>
struct GameTextsStruct
{
    public string textName;

    public List<string> text, soundFileName;

    public string  character;         //reffering only to a single character

    public void ChangeName(string newName) { textName = newName; }
}
