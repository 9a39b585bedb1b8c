// Stand-in for SciChart.Charting.Visuals.Annotations (SciChart is not served here): annotations hold
// where they are placed on the chart's axes and how they would be drawn.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SciChart.Charting.Visuals.Annotations
{
    /// <summary>An annotation of a chart.</summary>
    public interface IAnnotation
    {
        IComparable X1 { get; set; }
        IComparable Y1 { get; set; }
        string XAxisId { get; set; }
        string YAxisId { get; set; }
    }

    /// <summary>The common part of the annotations: position on the axes, axis ids.</summary>
    public abstract class AnnotationBase : Control, IAnnotation
    {
        public static readonly DependencyProperty X1Property = DependencyProperty.Register(
            nameof(X1), typeof(IComparable), typeof(AnnotationBase), new PropertyMetadata(null));

        public static readonly DependencyProperty Y1Property = DependencyProperty.Register(
            nameof(Y1), typeof(IComparable), typeof(AnnotationBase), new PropertyMetadata(null));

        public static readonly DependencyProperty X2Property = DependencyProperty.Register(
            nameof(X2), typeof(IComparable), typeof(AnnotationBase), new PropertyMetadata(null));

        public static readonly DependencyProperty Y2Property = DependencyProperty.Register(
            nameof(Y2), typeof(IComparable), typeof(AnnotationBase), new PropertyMetadata(null));

        public static readonly DependencyProperty XAxisIdProperty = DependencyProperty.Register(
            nameof(XAxisId), typeof(string), typeof(AnnotationBase), new PropertyMetadata("DefaultAxisId"));

        public static readonly DependencyProperty YAxisIdProperty = DependencyProperty.Register(
            nameof(YAxisId), typeof(string), typeof(AnnotationBase), new PropertyMetadata("DefaultAxisId"));

        public static readonly DependencyProperty IsEditableProperty = DependencyProperty.Register(
            nameof(IsEditable), typeof(bool), typeof(AnnotationBase), new PropertyMetadata(false));

        public IComparable X1 { get => (IComparable)GetValue(X1Property); set => SetValue(X1Property, value); }

        public IComparable Y1 { get => (IComparable)GetValue(Y1Property); set => SetValue(Y1Property, value); }

        public IComparable X2 { get => (IComparable)GetValue(X2Property); set => SetValue(X2Property, value); }

        public IComparable Y2 { get => (IComparable)GetValue(Y2Property); set => SetValue(Y2Property, value); }

        public string XAxisId { get => (string)GetValue(XAxisIdProperty); set => SetValue(XAxisIdProperty, value); }

        public string YAxisId { get => (string)GetValue(YAxisIdProperty); set => SetValue(YAxisIdProperty, value); }

        public bool IsEditable { get => (bool)GetValue(IsEditableProperty); set => SetValue(IsEditableProperty, value); }
    }

    /// <summary>An annotation drawn as a line, with its stroke.</summary>
    public abstract class LineAnnotationBase : AnnotationBase
    {
        public static readonly DependencyProperty StrokeProperty = DependencyProperty.Register(
            nameof(Stroke), typeof(Brush), typeof(LineAnnotationBase), new PropertyMetadata(Brushes.Black));

        public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register(
            nameof(StrokeThickness), typeof(double), typeof(LineAnnotationBase), new PropertyMetadata(1.0));

        public static readonly DependencyProperty StrokeDashArrayProperty = DependencyProperty.Register(
            nameof(StrokeDashArray), typeof(DoubleCollection), typeof(LineAnnotationBase), new PropertyMetadata(null));

        public Brush Stroke { get => (Brush)GetValue(StrokeProperty); set => SetValue(StrokeProperty, value); }

        public double StrokeThickness { get => (double)GetValue(StrokeThicknessProperty); set => SetValue(StrokeThicknessProperty, value); }

        public DoubleCollection StrokeDashArray { get => (DoubleCollection)GetValue(StrokeDashArrayProperty); set => SetValue(StrokeDashArrayProperty, value); }

        /// <summary>The labels shown on the line.</summary>
        public ObservableCollection<AnnotationLabel> AnnotationLabels { get; } = new ObservableCollection<AnnotationLabel>();

        /// <summary>Shows the label on the line.</summary>
        public void AddLabelToLabelContainer(AnnotationLabel label)
        {
            // Nothing is drawn in this stub: the label is only added to AnnotationLabels, and
            // HorizontalLineAnnotation and VerticalLineAnnotation have empty bodies, so no line or
            // label appears on a surface as it would in SciChart.
            AnnotationLabels.Add(label);
        }
    }

    /// <summary>A horizontal line at Y1.</summary>
    public class HorizontalLineAnnotation : LineAnnotationBase
    {
    }

    /// <summary>A vertical line at X1.</summary>
    public class VerticalLineAnnotation : LineAnnotationBase
    {
    }

    /// <summary>A label of a line annotation.</summary>
    public class AnnotationLabel : ContentControl
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            nameof(Text), typeof(string), typeof(AnnotationLabel), new PropertyMetadata(null));

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
    }

    /// <summary>The annotations of a surface.</summary>
    public class AnnotationCollection : ObservableCollection<IAnnotation>
    {
    }
}
