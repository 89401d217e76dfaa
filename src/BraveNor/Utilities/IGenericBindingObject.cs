namespace BraveNor.Utilities
{
    /// <summary>
    /// Marks a bindable screen-field object; IAutoCommpleteBindingObject adds change notification on top of it.
    /// </summary>
    public interface IGenericBindingObject
    {
    }
}
