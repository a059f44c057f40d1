/*
 * Extends designer code generation for user controls. It runs the serializer for the control's
 * base type, then inserts a statement that passes the control field through Runtime.UpdateControl
 * and assigns the cast result back to the field.
 */
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms;
using System.CodeDom;

namespace MelmeZo.Controls
{
    class UserControlSerializer : CodeDomSerializer
    {
        public override object Serialize(IDesignerSerializationManager manager, object value)
        {
            // typeof(UserControl).BaseType is ContainerControl, so the base serializer runs
            // instead of this one.
            CodeDomSerializer baseSerializer = (CodeDomSerializer)manager.GetSerializer(typeof(UserControl).BaseType, typeof(CodeDomSerializer));
            object codeObject = baseSerializer.Serialize(manager, value);
            CodeStatementCollection codeStatements = (CodeStatementCollection)codeObject;
            CodeFieldReferenceExpression fieldRef = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), ((System.Windows.Forms.Control)value).Name);
            // Inserted after the first statement the base serializer emits, so the output needs at
            // least one statement and value must be a Control.
            codeStatements.Insert(1, new CodeAssignStatement(fieldRef, new CodeCastExpression(value.GetType().FullName, new CodeMethodInvokeExpression(new CodeTypeReferenceExpression(typeof(Runtime)), "UpdateControl", new CodeExpression[]{fieldRef}))));
            return codeObject;
        }
    }
}
