/*
 * Holds the email address for a password reset request and sends the request through the
 * repository. IsValid is derived from the address and IsLoading. ResetPasswordCommand raises
 * IsLoading around the call, so IsValid reads false while a request runs.
 */
using System;
using System.Threading.Tasks;
using System.Reactive;
using ReactiveUI;
using FluentValidation;
using EightBot.BigBang.ViewModel;
using ValroNix.MobileCore.Validators;
using ValroNix.MobileCore.Values;
using System.Threading;

namespace ValroNix.MobileCore.ViewModels
{
  public class ResetPassword
    : ViewModelBase<ResetPassword>
  {
    private readonly ResetPasswordValidator _validator = new ResetPasswordValidator();

    private string _emailAddress;
    public string EmailAddress
    {
      get { return _emailAddress; }
      // Trimmed on every set, so surrounding spaces never reach validation or the request. A null
      // value stays null.
      set { this.RaiseAndSetIfChanged(ref _emailAddress, value?.Trim()); }
    }

    public override string Title => Strings.ResetPassword_Title;

    public override AbstractValidator<ResetPassword> Validator { get { return _validator; } }

    public ReactiveCommand<bool> ResetPasswordCommand { get; private set; }
    public ReactiveCommand<Unit> NavigateBackCommand { get; private set; }

    protected override void RegisterObservables()
    {
      NavigateBackCommand = ReactiveCommand.CreateAsyncTask<Unit>(
        async _ => await Task.FromResult(Unit.Default)
      );

      ResetPasswordCommand = ReactiveCommand.CreateAsyncTask<bool>(
        async _ =>
        {
          try
          {
            // IsLoading is cleared in the finally block, so a failed request still resets it. The
            // repository receives this whole view model rather than just the address.
            IsLoading = true;

            var cancelSource = new CancellationTokenSource();
            var success = await ValroNixRepository.Current.ResetPasswordAsync(this, cancelSource.Token);
            return success;
          }
          finally
          {
            IsLoading = false;
          }
        }
      );

      // Recomputed whenever EmailAddress or IsLoading changes. It is false while loading and
      // otherwise gives the validator's verdict, and it starts as false before the first value
      // arrives.
      this.WhenAnyValue(e => e.EmailAddress, l => l.IsLoading, (e, isLoading) =>
        {
          return !isLoading && Validator.Validate(this).IsValid;
        }).ToProperty(this, v => v.IsValid, out _isValid, false);
    }
  }
}
