namespace ValroNix.Models
{
    /// <summary>
    /// Base for models with an integer Id that each subclass must override.
    /// </summary>
    public abstract class BaseModel
    {
        public abstract int Id { get; set; }
    }
}
