/*
 * Holds a captured signature for one entity and uploads it through SaveSignatureCommand. The
 * command picks AddSignature or AddSignatureToQuote by Type, passes EntityId, the bytes and the
 * view model's CancellationToken, and stores the returned URL in SignatureUrl. IsLoading is true
 * for the whole run and is reset in a finally block. A missing signature or an empty result raises
 * a UserError instead of touching SignatureUrl.
 */
namespace ValroNix.MobileCore.ViewModels
{
    using ReactiveUI;
    using System;
    using System.Reactive.Linq;
    using EightBot.BigBang.ViewModel;
    using FluentValidation;
    using ValroNix.MobileCore.Values;

    public class SignaturePad : ViewModelBase<SignaturePad>
    {
        /// <summary>
        /// Chooses which repository call stores the signature; Estimate is 0, so it is the field's
        /// default.
        /// </summary>
        public enum SignatureType
        {
            Estimate = 0,
            Quote
        }

        private SignatureType _type;
        private byte[] _signature;
        private int _entityId;
        private string _signatureUrl;

        public SignatureType Type
        {
            get { return _type; }
            set { this.RaiseAndSetIfChanged(ref _type, value); }
        }

        public byte[] Signature
        {
            get { return _signature; }
            set { this.RaiseAndSetIfChanged(ref _signature, value); }
        }

        public int EntityId
        {
            get { return this._entityId; }
            set { this.RaiseAndSetIfChanged(ref _entityId, value); }
        }

        public string SignatureUrl
        {
            get { return _signatureUrl; }
            set { this.RaiseAndSetIfChanged(ref _signatureUrl, value); }
        }

        public override string Title { get { return "Signature"; } }
        public override AbstractValidator<SignaturePad> Validator { get { return null; } }

        public ReactiveCommand<System.Reactive.Unit> SaveSignatureCommand { get; private set; }


        public SignaturePad(int entityId, SignatureType type)
        {
            EntityId = entityId;
            Type = type;
        }

        protected override void RegisterObservables()
        {
            this.SaveSignatureCommand = ReactiveCommand.CreateAsyncTask(
                async _ =>
                {
                    this.IsLoading = true;
                    try
                    {
                        // Stays null when there is no signature or when Type is neither enum
                        // value, and either case leads to the error below.
                        string url = null;

                        if (Signature != null)
                        {
                            if (this.Type == SignatureType.Estimate)
                                url = await ValroNixRepository.Current.AddSignature(this.EntityId, this.Signature, this.CancellationToken);
                            else if (this.Type == SignatureType.Quote)
                                url =
                                    await
                                        ValroNixRepository.Current.AddSignatureToQuote(this.EntityId, this.Signature,
                                            this.CancellationToken);
                        }

                        // An empty string counts as failure just like null, and the previous
                        // SignatureUrl is kept in that case.
                        if (string.IsNullOrEmpty(url))
                            await UserError.Throw("Could not save signature! Please try again.");
                        else
                            this.SignatureUrl = url;
                    }
                    finally
                    {
                        // Runs even when an upload throws or is cancelled, so the loading state is
                        // always cleared.
                        this.IsLoading = false;
                    }
                });
        }
    }
}
