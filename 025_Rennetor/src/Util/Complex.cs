namespace Rennetor.Util
{
using System;

/// <summary>
/// Complex number class.
/// </summary>

public class Complex
{

  private double re;
  private double im;
  /// <summary>
  /// Constructs a new complex number from its real and imaginary components.
  /// </summary>

  public Complex(double re, double im)
  {
	this.re = re;
	this.im = im;
  }

  /// <summary>
  /// Constructs a new complex number from its real component. The imaginary component is set
  /// to zero.
  /// </summary>

  public Complex(double re) : this(re, 0)
  {
  }

  /// <summary>
  /// Returns the real component.
  /// </summary>

  public double real()
  {
	return re;
  }

  /// <summary>
  /// Returns the imaginary component.
  /// </summary>

  public double imag()
  {
	return im;
  }

  /// <summary>
  /// Returns the absolute value of this complex number.
  /// </summary>

  public double abs()
  {
	return Math.Sqrt(re * re + im * im);
  }

  /// <summary>
  /// Returns the real components of the given complex matrix. </summary>
  /// <param name="complex"> complex matrix </param>
  /// <returns> real components of complex matrix </returns>

  public static double[][] real(Complex[][] complex)
  {
	double[][] r = new double[complex == null ? 0 : complex.Length][];

	for (int i = 0; i < r.Length; ++i)
	{
	  r[i] = new double[complex[i] == null ? 0 : complex[i].Length];

	  for (int j = 0; j < r[i].Length; ++j)
	  {
		r[i][j] = complex[i][j].real();
	  }
	}

	return r;
  }

  /// <summary>
  /// Returns the imaginary components of the given complex matrix. </summary>
  /// <param name="complex"> complex matrix </param>
  /// <returns> imaginary components of complex matrix </returns>

  public static double[][] imag(Complex[][] complex)
  {
	double[][] im = new double[complex == null ? 0 : complex.Length][];

	for (int i = 0; i < im.Length; ++i)
	{
	  im[i] = new double[complex[i] == null ? 0 : complex[i].Length];

	  for (int j = 0; j < im[i].Length; ++j)
	  {
		im[i][j] = complex[i][j].imag();
	  }
	}

	return im;
  }


  public override string ToString()
  {
	if (re == 0.0 && im == 0.0)
	{
	  return "0";
	}
	else
	{
    string STR = "";
    if (re != 0)
	{
    STR += re;
  }

  if (im != 0)
  {
    if ((re != 0 || double.IsNaN(re)) && !(im < 0))
    {
    STR += '+';
    }
    STR += im + "i";
  }

  return STR;
	}
  }
}

}
