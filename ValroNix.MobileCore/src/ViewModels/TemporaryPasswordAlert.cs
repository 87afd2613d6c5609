/*
 * Backs an alert that shows a message about a temporary password and offers one acknowledgement.
 * OkCommand only ever completes with true, and there is no input to validate.
 */
using System.Threading.Tasks;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ValroNix.MobileCore.Values;
using ReactiveUI;

namespace ValroNix.MobileCore.ViewModels
{
  public class TemporaryPasswordAlert
    : ViewModelBase<TemporaryPasswordAlert>
  {
    private string _message;

    public override string Title => Strings.TemporaryPasswordAlert_Title;
    public override AbstractValidator<TemporaryPasswordAlert> Validator { get { return null; } }

    public string Message
    {
      get { return _message; }
      set { this.RaiseAndSetIfChanged(ref _message, value); }
    }

    public ReactiveCommand<bool> OkCommand { get; private set; }

    protected override void RegisterObservables()
    {
      OkCommand = ReactiveCommand.CreateAsyncTask<bool>(
        async _ =>
        {
          return await Task.FromResult(true);
        }
      );
    }
  }
}
