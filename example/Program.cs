/*
 * Reads barcodes from each file named on the command line, printing each page's completion status
 * and each barcode found, or the error code when reading fails.
 */
using System;
using PrivaNix;

BarcodeReader reader = new BarcodeReader();
reader.PageProcessingCompleted += (page, status) => Console.WriteLine($"  page {page} done, status {status}");
foreach (string file in args)
{
	Console.WriteLine(file);
	try
	{
		foreach (Barcode barcode in reader.ReadFromFile(file))
			Console.WriteLine($"  page {barcode.Page}: {barcode.TypeString} \"{barcode.BarcodeString}\" {barcode.OrientationString} {barcode.BoundingRectangle}");
	}
	catch (BarcodeReaderException e)
	{
		Console.WriteLine($"  error {e.HResult}: {e.Message}");
	}
}
