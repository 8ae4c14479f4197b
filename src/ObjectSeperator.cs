/*
 * Splits a GameObject carrying a ShatterTool along the given planes and sorts the pieces.
 * Depending on the two enum options, the first or last piece may be set aside as firstPart or
 * lastPart, and one piece may replace the input as the result ingredient. The remaining pieces get
 * a running-number name and lose their ShatterTool, and the original object is disabled and
 * destroyed. A split with fewer than two pieces returns the input, which has still been detached
 * from its parent. The result is both returned and kept in returnData.
 */
using UnityEngine;
using System;

//A script which is used to seperate meshes/gameObjects using a cutplane
public class ObjectSeperator : MonoBehaviour
{
    public ObjectSeperatorResult returnData;

    public enum ObjectSeperatorKeepAsCurrentType
    {
        FirstPartAsCurrent,
        LastPartAsCurrent,
        Neither
    }

    public enum ObjectSeperatorDestroyType
    {
        DestroyFirst,
        Destroylast,
        Neither
    }

    public ObjectSeperatorResult ChopIngredientBasedOnCutPlane(
        GameObject currentIngredient, 
        ShatterTool currentShatterTool, 
        Plane[] splitPlane, 
        int componentIndex,
        ObjectSeperatorKeepAsCurrentType keepAsCurrentType,
        ObjectSeperatorDestroyType destroyType)
    {
        currentIngredient.transform.parent = null;

        // Keeps the original, because currentIngredient may be reassigned to one of the pieces
        // below.
        GameObject lastIngredient = currentIngredient;
        GameObject firstPart = null;
        GameObject lastPart = null;

        GameObject[] chopPiece = currentShatterTool.SplitIngredient(splitPlane);
        if (chopPiece.Length > 1)
        {
            // DestroyFirst only moves piece 0 into firstPart; this method does not destroy that
            // piece.
            if (destroyType == ObjectSeperatorDestroyType.DestroyFirst)
            {
                firstPart = chopPiece[0];
                // Nulling a slot takes that piece out of the renaming loop and leaves a null entry
                // in the returned components array.
                chopPiece[0] = null;

                if (keepAsCurrentType == ObjectSeperatorKeepAsCurrentType.LastPartAsCurrent)
                {
                    currentIngredient = chopPiece[chopPiece.Length - 1];
                    chopPiece[chopPiece.Length - 1] = null;
                }
            }
            else if (destroyType == ObjectSeperatorDestroyType.Destroylast)
            {
                lastPart = chopPiece[chopPiece.Length - 1];
                chopPiece[chopPiece.Length - 1] = null;

                if (keepAsCurrentType == ObjectSeperatorKeepAsCurrentType.FirstPartAsCurrent)
                {
                    currentIngredient = chopPiece[0];
                    chopPiece[0] = null;
                }
            }
            else if (destroyType == ObjectSeperatorDestroyType.Neither)
            {
                if (keepAsCurrentType == ObjectSeperatorKeepAsCurrentType.FirstPartAsCurrent)
                {
                    currentIngredient = chopPiece[0];
                    chopPiece[0] = null;
                }
                else if (keepAsCurrentType == ObjectSeperatorKeepAsCurrentType.LastPartAsCurrent)
                {
                    currentIngredient = chopPiece[chopPiece.Length - 1];
                    chopPiece[chopPiece.Length - 1] = null;
                }
            }
         

            // Example: with three pieces, Neither, LastPartAsCurrent and componentIndex 5, piece 0
            // becomes "Component5", piece 1 becomes "Component6", and piece 2 becomes the result.
            // The counter is a by-value parameter, so the caller's value does not change.
            for (int i = 0; i < chopPiece.Length; i++)
            {
                if (chopPiece[i] != null)
                {
                    chopPiece[i].name = "Component" + componentIndex;
                    Destroy(chopPiece[i].GetComponent<ShatterTool>());
                    componentIndex++;
                }
            }

            // Disables the original at once, since Unity's Destroy only takes effect at the end of
            // the frame.
            lastIngredient.SetActive(false);
            Destroy(lastIngredient);

            returnData = new ObjectSeperatorResult(currentIngredient, chopPiece, firstPart, lastPart);

            return returnData;
        }
        else
        {
            DebugLogger.Log("Shatter was unsuccessful");

            // A single piece means no real split, so it is destroyed, though the returned
            // components array still references it.
            if (chopPiece.Length == 1)
            {
                Destroy(chopPiece[0]);
            }
        }

        returnData = new ObjectSeperatorResult(currentIngredient, chopPiece, firstPart, lastPart);

        return returnData;
    }
}

/// <summary>
/// Holds the output of one split. components may contain null entries where pieces were taken out
/// as the result, first part or last part.
/// </summary>
[System.Serializable]
public class ObjectSeperatorResult
{
    public GameObject resultIngredient;
    public GameObject[] components;
    public GameObject firstPart;
    public GameObject lastPart;

    public ObjectSeperatorResult(GameObject r, GameObject[] c, GameObject f, GameObject l)
    {
        resultIngredient = r;
        components = c;
        firstPart = f;
        lastPart = l;
    }
}
