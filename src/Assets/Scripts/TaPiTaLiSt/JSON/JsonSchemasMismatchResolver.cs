/*
 * Fills gaps in a loaded JSON tree from a template tree, so that saved data gains every key or
 * array element the template has. SynchronizeNodeWithTemplate hands both roots to a recursive walk
 * that follows the template's shape. At each object or array level, entries missing from the saved
 * node are copied from the template, and entries present in both are descended into. Saved values
 * are never replaced, and keys that exist only in the saved node are kept.
 */
using System;
using UnityEngine;
using SimpleJSON;

// Разрешает проблему различия схем сохранения и текущей.
public class JsonSchemasMismatchResolver {

    /// <summary>
    /// Current recursion depth: raised on entry to each recursive call and lowered on exit.
    /// </summary>
    private int stackDepth = 0;

    private void synchronizeNodeSchemaWithTemplate(JSONNode node, JSONNode templateNode)
    {
        stackDepth++;
        string indent = string.Empty;
        for (int i = 0; i < stackDepth; i++)
            indent += "+";

        // Booleans, numbers and strings end the descent, so a leaf present in the saved node keeps
        // its saved value even when it differs from the template's.
        if (!nodeTypeIsFinite(templateNode))
        {
            // если данный элемент - объект или массив, то идем глубже.

            if (templateNode.IsArray)
            {
                for (int i = 0; i < templateNode.AsArray.Count; i++)
                {
                    // Example: a template array of 3 elements against a saved array of 1 recurses
                    // into index 0 and copies indices 1 and 2 from the template.
                    if (nodeIsUndefined(node, i.ToString()))
                    {
                        // значение не определено, поэтому сохраняем к себе
                        node.AsArray[i] = templateNode.AsArray[i];
                    } else
                    {
                        synchronizeNodeSchemaWithTemplate(node[i], templateNode[i]);
                    }
                }
            } else
            {
                foreach (var item in templateNode.AsObject)
                {
                    if (nodeIsUndefined(node, item.Key))
                    {
                        // значение не определено - сохраняем
                        node[item.Key] = item.Value;
                    } else
                    {
                        synchronizeNodeSchemaWithTemplate(node[item.Key], templateNode[item.Key]);
                    }
                }
            }
        }
        stackDepth--;
        indent = string.Empty;
        for (int j = 0; j < stackDepth; j++)
            indent += "+";
    }

    // метод, разрешающий рассогласование схем сохранения с запланированной схемой при запуске
    public void SynchronizeNodeWithTemplate(JSONNode node, JSONNode templateNode)
    {
        synchronizeNodeSchemaWithTemplate(node, templateNode);
    }

    private bool nodesTypesAreIdentical(JSONNode a, JSONNode b)
    {
        return (a.IsArray == true && b.IsArray == true) ||
            (a.IsBoolean == true && b.IsBoolean == true) ||
            (a.IsNumber == true && b.IsNumber == true) ||
            (a.IsObject == true && b.IsObject == true) ||
            (a.IsString == true && b.IsString == true);
    }

    private bool nodeTypeIsFinite(JSONNode n)
    {
        return (n.IsBoolean || n.IsNumber || n.IsString);
    }

    private bool nodeIsUndefined(JSONNode parentNode, string nodeName)
    {
        bool isUndefined = true;
        if (parentNode.IsArray)
        {
            // For arrays, nodeName is parsed back to an index, and the index counts as defined
            // only when it is below the saved array's length.
            if (int.Parse(nodeName) < parentNode.AsArray.Count)
            {
                isUndefined = false;
            }
        } else
        {
            foreach (var item in parentNode.AsObject)
            {
                if (item.Key == nodeName)
                {
                    isUndefined = false;
                }
            }
        }
        return isUndefined;
    }
}
