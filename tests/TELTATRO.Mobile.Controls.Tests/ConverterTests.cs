/*
 * Fixes the behaviour of the two value converters, including their answers for input of the wrong
 * type.
 */
using System.Globalization;
using TELTATRO.Mobile.Controls.Converters;

namespace TELTATRO.Mobile.Controls.Tests;

public class ConverterTests
{
    [Fact]
    public void InvertedBoolConverter_InvertsBoolsBothWays_AndGivesFalseForAnythingElse()
    {
        IValueConverter converter = new InvertedBoolConverter();

        Assert.Equal(false, converter.Convert(true, typeof(bool), null, CultureInfo.InvariantCulture));
        Assert.Equal(true, converter.ConvertBack(false, typeof(bool), null, CultureInfo.InvariantCulture));
        // Null and non-bool input, even the string "true", give false in both directions rather
        // than throwing.
        Assert.Equal(false, converter.Convert(null, typeof(bool), null, CultureInfo.InvariantCulture));
        Assert.Equal(false, converter.ConvertBack("true", typeof(bool), null, CultureInfo.InvariantCulture));
    }

    [Fact]
    public void StringToBoolConverter_GivesTrueOnlyForText_AndRefusesConvertBack()
    {
        IValueConverter converter = new StringToBoolConverter();

        Assert.Equal(true, converter.Convert("text", typeof(bool), null, CultureInfo.InvariantCulture));
        // Null, empty, whitespace-only and non-string values all count as having no text.
        foreach (var value in new object?[] { null, "", "   ", 42 })
        {
            Assert.Equal(false, converter.Convert(value, typeof(bool), null, CultureInfo.InvariantCulture));
        }
        // The conversion is one-way; ConvertBack throws NotSupportedException.
        Assert.Throws<NotSupportedException>(
            () => converter.ConvertBack(true, typeof(string), null, CultureInfo.InvariantCulture));
    }
}
