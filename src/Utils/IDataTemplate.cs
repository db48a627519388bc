using System.Windows;
using System.Windows.Controls;

namespace RingToneMaker.Utils
{
    /// <summary>
    /// Base of the template selectors: when Content changes, SelectTemplate picks the
    /// ContentTemplate that shows it.
    /// </summary>
    public abstract class IDataTemplate : ContentControl
    {
        public virtual DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            return null;
        }

        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            ContentTemplate = SelectTemplate(newContent, this);
        }
    }
}
