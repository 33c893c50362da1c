/*
 * Zooms and pans whatever view it wraps in response to a pinch gesture. When a pinch starts, it
 * records the current scale and moves the anchor to the top-left. While the pinch runs, it grows
 * the scale, shifts the content so the pinched point stays put, and clamps that shift. When the
 * pinch ends, it stores the translation so the next pinch continues from it. Content must be set
 * before any pinch arrives.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace SelmeLio.Views
{
    public class PinchToZoomContainer : ContentView
    {
        /// <summary>
        /// The zoom factor builds up across pinches; it starts at 0 but is raised to at least 1 on
        /// the first update.
        /// </summary>
        private double currentScale { get; set; }
        private double startScale { get; set; }
        private double xOffset = 0;
        private double yOffset = 0;
        private double startScale2 { get; set; }
        public PinchToZoomContainer()
        {
            PinchGestureRecognizer pinchGesture = new PinchGestureRecognizer();
            pinchGesture.PinchUpdated += OnPinchUpdated;
            GestureRecognizers.Add(pinchGesture);
        }

        void OnPinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
        {

            if (e.Status == GestureStatus.Started)
            {
                // Store the current scale factor applied to the wrapped user interface element,
                // and zero the components for the center point of the translate transform.
                startScale = Content.Scale;
                // With the anchor at 0,0, scaling grows from the top-left, so the translation
                // alone decides which part stays visible.
                Content.AnchorX = 0;
                Content.AnchorY = 0;
            }
            if (e.Status == GestureStatus.Running)
            {
                // e.Scale is relative to the previous update, so for example startScale 1 and
                // e.Scale 1.1 add 0.1.
                currentScale += (e.Scale - 1) * startScale;
                currentScale = Math.Max(1, currentScale);


                double renderedX = Content.X + xOffset;
                // These steps turn the pinch origin, a fraction of the container, into a fraction
                // of the content's unscaled size, allowing for the current offset and scale.
                double deltaX = renderedX / Width;
                double deltaWidth = Width / (Content.Width * startScale);
                double originX = (e.ScaleOrigin.X - deltaX) * deltaWidth;

                double renderedY = Content.Y + yOffset;
                double deltaY = renderedY / Height;
                double deltaHeight = Height / (Content.Height * startScale);
                double originY = (e.ScaleOrigin.Y - deltaY) * deltaHeight;


                // For example, with originX 0.5, a width of 200 and a scale going from 1 to 1.2,
                // the content moves 20 units left.
                double targetX = xOffset - (originX * Content.Width) * (currentScale - startScale);
                double targetY = yOffset - (originY * Content.Height) * (currentScale - startScale);


                // This keeps the translation between -(width × (scale − 1)) and 0, so no empty
                // edge shows; at scale 1 the translation can only be 0.
                Content.TranslationX = targetX.Clamp(-Content.Width * (currentScale - 1), 0);
                Content.TranslationY = targetY.Clamp(-Content.Height * (currentScale - 1), 0);


                Content.Scale = currentScale;
            }

            if (e.Status == GestureStatus.Completed)
            {
                // Store the translation delta's of the wrapped user interface element.
                xOffset = Content.TranslationX;
                yOffset = Content.TranslationY;
            }
        }

    }
}
