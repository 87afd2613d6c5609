/*
 * Pairs a display name with a value of any type and raises change notifications for both; it
 * derives from ReactiveObject alone, so it has no title, validator or commands.
 */
namespace ValroNix.MobileCore.ViewModels
{
    using ReactiveUI;

    public class Simple<TValue> : ReactiveObject
    {
        private string _name;
        private TValue _value;
        
        public string Name
        {
            get { return _name; }
            set { this.RaiseAndSetIfChanged(ref _name, value); }
        }

        public TValue Value
        {
            get { return _value; }
            set { this.RaiseAndSetIfChanged(ref _value, value); }
        }

        public Simple(string name, TValue value)
        {
            this.Name = name;
            this.Value = value;
        }
    }
}
