/*
 * Holds a serializable list of step actions; each action names a method and carries string
 * key/value inputs. After the list is built or loaded, Init must run once to turn each action's
 * input list into a lookup dictionary. GetValue reads that dictionary and returns null for unknown
 * keys.
 */
using System.Collections.Generic;
using UnityEngine;

namespace KitchenScene
{
    [CreateAssetMenu(fileName = "CookingStepData", menuName = "SO/StirStepData")]
    public class CookingStepData : ScriptableObject
    {
        public List<CookingStepActionData> actionListData;

        public CookingStepData()
        {
            actionListData = new List<CookingStepActionData>();
        }

        public void AddStep(CookingStepActionData step)
        {
            actionListData.Add(step);
        }

        public void Init()
        {
            foreach (var action in actionListData)
            {
                action.Init();
            }
        }

        public CookingStepActionData GetActionData(int index)
        {
            // An index outside 0 to Count-1 throws ArgumentOutOfRangeException.
            return actionListData[index];
        }
    }

    [System.Serializable]
    public class CookingStepActionData
    {
        public string methodName;
        public List<KeyValueMapping> inputData;

        Dictionary<string, string> mappings;

        public CookingStepActionData(string name)
        {
            methodName = name;
            inputData = new List<KeyValueMapping>();
        }

        public void AddData(string key, string value)
        {
            inputData.Add(new KeyValueMapping(key, value));
        }

        public void AddData(string[] keys, string[] values)
        {
            // values must have at least as many entries as keys; any extra values are ignored.
            for (int i = 0; i < keys.Length; i++)
            {
                inputData.Add(new KeyValueMapping(keys[i], values[i]));
            }
        }

        public void Init()
        {
            mappings = new Dictionary<string, string>();
            foreach (var data in inputData)
            {
                // When a key appears more than once, the first value is kept and later ones are
                // dropped.
                if (!mappings.ContainsKey(data.key))
                {
                    mappings.Add(data.key, data.value);
                }
            }
        }

        public string GetValue(string key)
        {
            // Calling this before Init throws, because mappings is only created there.
            if(mappings.ContainsKey(key))
            {
                return mappings[key];
            }
            return null;
        }

    }
    [System.Serializable]
    public class KeyValueMapping
    {
        public string key;
        public string value;

        public KeyValueMapping(string k, string v)
        {
            key = k;
            value = v;
        }
    }
}
