using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif


public class ComponentSelection : PropertyAttribute
{
}

#if UNITY_EDITOR

[CustomPropertyDrawer(typeof(ComponentSelection))]
public class ComponentSelectionDrawer : PropertyDrawer
{
    private string Path;
    public override void OnGUI(Rect position, SerializedProperty property, GUIContent label)
    {
        Object component;
        //loading component
        if (property.objectReferenceValue == null)
        {
            component = null;
        }
        else
        {
            component = property.objectReferenceValue;

        }

        //drawing
        label.tooltip = Path + "." + fieldInfo.Name;
        component = EditorGUI.ObjectField(position, label, component, fieldInfo.FieldType, true);

        //storing component
        if (component != null)
            property.objectReferenceValue = component;
        else
            property.objectReferenceValue = null;
    }
}


#endif
