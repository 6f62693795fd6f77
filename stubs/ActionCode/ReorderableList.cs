// Stand-in for ActionCode Reorderable List (an inspector add-on): only its namespace is imported.
namespace ActionCode.ReorderableList { }
