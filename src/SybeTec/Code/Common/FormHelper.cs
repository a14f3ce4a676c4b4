/*
 * Opens Windows Forms windows as singletons keyed by class name. Before creating a form of type T,
 * each Open method searches either the owner's owned forms or all open forms for one whose Name
 * equals T's simple name, and restores and focuses that form instead of showing a second copy.
 * CloseOpenedForms closes a main form's owned forms, then every other open form except those
 * sharing main's Name.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace SybeTec.Code.Common
{
    public class FormHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void OpenOwnedForm<T>(Form owner) where T : new()
        {
            // Matching compares the form's Name property with the simple type name only, so it
            // depends on each form's Name being set to its class name.
            Type t = typeof(T);
            Form o;
            for (int i = 0; i < owner.OwnedForms.Length; i++)
            {
                if (owner.OwnedForms[i].Name == t.Name)
                {
                    owner.OwnedForms[i].WindowState = FormWindowState.Normal;
                    owner.OwnedForms[i].BringToFront();
                    owner.OwnedForms[i].Activate();
                    return;
                }
            }
            // This is reached only when nothing matched. Show(owner) makes the new form owned, so
            // it appears in owner.OwnedForms and the next call finds it.
            o = Activator.CreateInstance(t) as Form;
            o.Show(owner);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void OpenForm<T>() where T : new()
        {
            Type t = typeof(T);
            Form o;
            for (int i = 0; i < Application.OpenForms.Count; i++)
            {
                if (Application.OpenForms[i].Name == t.Name)
                {
                    Application.OpenForms[i].WindowState = FormWindowState.Normal;
                    Application.OpenForms[i].BringToFront();
                    Application.OpenForms[i].Activate();
                    return;
                }
            }
            o = Activator.CreateInstance(t) as Form;
            o.Show();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CloseOpenedForms(Form main)
        {
            Form[] ownedForms = main.OwnedForms;
            for (int m = 0; m < ownedForms.Length; m++)
            {
                if (!ownedForms[m].IsDisposed)
                {
                    ownedForms[m].Close();
                }
            }
            // The forms are copied into an array first because closing a form removes it from
            // Application.OpenForms, which would shift the indexes during the loop.
            Form[] openForms = Application.OpenForms.Cast<Form>().ToArray();
            for (int i = 0; i < openForms.Length; i++)
            {
                if (openForms[i].Name != main.Name && !openForms[i].IsDisposed)
                {
                    openForms[i].Close();
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public FormHelper()
        {
            
        }
    }
}
