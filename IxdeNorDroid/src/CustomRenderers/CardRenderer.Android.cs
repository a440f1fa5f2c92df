/*
 * Draws Card views on Android as frames with a rounded, state-aware, ripple background and an
 * elevation that rises while pressed. OnElementChanged wires the native view and builds both
 * visuals. OnElementPropertyChanged rebuilds only the visual whose inputs changed. The click and
 * long-click listeners are single instances shared by every card. They reach the right card
 * through the native view's Tag, which holds the renderer. Dispose clears those links again.
 */
using Android.Animation;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using System;
using IxdeNor.Controls;
using IxdeNor.Droid.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;
using static Android.Animation.Animator;
using FrameRenderer = Xamarin.Forms.Platform.Android.AppCompat.FrameRenderer;

[assembly: ExportRenderer(typeof(Card), typeof(IxdeNor.Droid.CustomRenderers.CardRenderer))]

namespace IxdeNor.Droid.CustomRenderers
{
    public class CardRenderer : FrameRenderer
    {
        /// <summary>
        /// Hides the base Element with a Card-typed view of it, so that card-only properties can be
        /// read.
        /// </summary>
        private Card Element => (Card)base.Element;
        /// <summary>
        /// Guards Dispose, so that a second call neither clears listeners again nor reaches
        /// base.Dispose twice.
        /// </summary>
        private bool _isDisposed = false;

        public CardRenderer(Context context) : base(context)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (_isDisposed) { 
                return;
            }

            _isDisposed = true;

            if (disposing)
            {
                if (Control != null)
                {
                    // Removes the shared listeners and the Tag, so the native view no longer
                    // refers to this renderer once it is disposed.
                    Control.SetOnClickListener(null);
                    Control.SetOnLongClickListener(null);
                    Control.Tag = null;
                }
            }

            base.Dispose(disposing);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Frame> e)
        {
            base.OnElementChanged(e);

            // With no native control or no new element there is nothing to wire up, which covers
            // the case where the element is being detached.
            if (Control == null || e.NewElement == null)
            {
                return;
            }

            Control.SetOnClickListener(CardClickListener.Instance.Value);
            Control.SetOnLongClickListener(CardLongClickListener.Instance.Value);
            // The shared listeners read the renderer back from this Tag to find which Card raised
            // the event.
            Control.Tag = this;

            SetBackground();
            SetElevation();
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            switch (e.PropertyName)
            {
                case nameof(Card.EnabledBackgroundColor):
                case nameof(Card.DisabledBackgroundColor):
                case nameof(Card.EnabledBorderColor):
                case nameof(Card.DisabledBorderColor):
                case nameof(Card.BorderSize):
                    SetBackground();
                    break;
                case nameof(Card.Elevation):
                    SetElevation();
                    break;
            }
        }

        private void SetBackground()
        {
            // Corner radius and border size are in the element's units and are converted with
            // DpToPx; the border size is truncated to int because SetStroke takes whole pixels.
            var cornerRadius = Resources.DpToPx(Element.CornerRadius);
            var borderSize = (int)Resources.DpToPx(Element.BorderSize);

            // A transparent border color gives a stroke width of 0. For example, BorderSize 2 with
            // EnabledBorderColor transparent draws no enabled border, while a visible
            // DisabledBorderColor still draws the scaled width.
            var enabledBorderSize = Element.EnabledBorderColor == Color.Transparent ? 0 : borderSize;
            var enabledBackground = new GradientDrawable();
            enabledBackground.SetColor(Element.EnabledBackgroundColor.ToAndroid());
            enabledBackground.SetCornerRadius(cornerRadius);
            enabledBackground.SetStroke(enabledBorderSize, Element.EnabledBorderColor.ToAndroid());


            var disabledBorderSize = Element.DisabledBorderColor == Color.Transparent ? 0 : borderSize;
            var disabledBackground = new GradientDrawable();
            disabledBackground.SetColor(Element.DisabledBackgroundColor.ToAndroid());
            disabledBackground.SetCornerRadius(cornerRadius);
            disabledBackground.SetStroke(disabledBorderSize, Element.DisabledBorderColor.ToAndroid());

            // Android shows the enabled drawable while the view is enabled and the disabled one
            // otherwise, since the second entry matches the negated enabled state.
            var background = new StateListDrawable();
            background.AddState(new[] { Android.Resource.Attribute.StateEnabled }, enabledBackground);
            background.AddState(new[] { -Android.Resource.Attribute.StateEnabled }, disabledBackground);

            // The ripple uses RippleColor over the state-list background; with a null mask, the
            // ripple is bounded by that content.
            var rippleDrawable = new RippleDrawable(Android.Content.Res.ColorStateList.ValueOf(Element.RippleColor.ToAndroid()), background, null);

            Control.Background = rippleDrawable;
        }

        private void SetElevation()
        {
            // At API level 21 and below the method returns before any animator is set, so no
            // elevation is applied there.
            if (Build.VERSION.SdkInt <= BuildVersionCodes.Lollipop)
            {
                return;
            }

            var elevation = Resources.DpToPx(Element.Elevation);
            // The pressed lift is 4 converted units when the card has any elevation, and 0 when
            // Elevation is 0, so flat cards do not rise when touched.
            var pressedTranslationZ = elevation > 0 ? Resources.DpToPx(4f) : 0;

            var stateListAnimator = new StateListAnimator();

            AnimatorSet pressedAnimator = new AnimatorSet();
            pressedAnimator.PlayTogether(
                ObjectAnimator.OfFloat(Control, "translationZ", new[] { pressedTranslationZ }).SetDuration(100),
                ObjectAnimator.OfFloat(Control, "elevation", new[] { elevation }).SetDuration(0)
            );

            // A StateListAnimator uses the first entry whose states match, so the
            // pressed-and-enabled entry must come before the plain enabled one.
            stateListAnimator.AddState(new[] { Android.Resource.Attribute.StatePressed, Android.Resource.Attribute.StateEnabled }, pressedAnimator);

            AnimatorSet enabledAnimator = new AnimatorSet();
            enabledAnimator.PlayTogether(
                ObjectAnimator.OfFloat(Control, "translationZ", new[] { 0f }).SetDuration(100),
                ObjectAnimator.OfFloat(Control, "elevation", new[] { elevation }).SetDuration(0)
                );

            // When enabled but not pressed, the lift animates back to 0 over 100 ms while the
            // elevation stays at the element's value.
            stateListAnimator.AddState(new[] { Android.Resource.Attribute.StateEnabled }, enabledAnimator);

            AnimatorSet defaultAnimator = new AnimatorSet();
            var translationZ = ObjectAnimator.OfFloat(Control, "translationZ", new[] { 0f }).SetDuration(0);
            // The delay lets a pressed lift settle before translationZ snaps to 0 in the fallback
            // state.
            translationZ.StartDelay = 100;
            defaultAnimator.PlayTogether(
                translationZ,
                ObjectAnimator.OfFloat(Control, "elevation", new[] { 0f }).SetDuration(0)
                );

            // The empty state set matches any state, which here means disabled; it must stay last
            // or it would win over the entries above.
            stateListAnimator.AddState(new int[0], defaultAnimator);

            Control.StateListAnimator = stateListAnimator;
        }

        /// <summary>
        /// One Java-side listener instance, created lazily on first use, serves every card.
        /// </summary>
        private class CardClickListener : Java.Lang.Object, IOnClickListener
        {
            public static readonly Lazy<CardClickListener> Instance = new Lazy<CardClickListener>(() => new CardClickListener());

            public void OnClick(global::Android.Views.View v)
            {
                // A view whose Tag is not a CardRenderer, or whose renderer has no element, is
                // ignored.
                var element = (v.Tag as CardRenderer)?.Element;

                if (element == null)
                {
                    return;
                }

                element.SendClicked();
            }
        }

        private class CardLongClickListener : Java.Lang.Object, global::Android.Views.View.IOnLongClickListener
        {
            public static readonly Lazy<CardLongClickListener> Instance = new Lazy<CardLongClickListener>(() => new CardLongClickListener());

            public bool OnLongClick(global::Android.Views.View v)
            {
                var element = (v.Tag as CardRenderer)?.Element;

                element?.SendLongPressed();

                // Returning true consumes the long press even without an element, so Android does
                // not also deliver a click for the same touch.
                return true;
            }
        }
    }
}
