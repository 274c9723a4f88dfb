using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{

	// -------------------------------------------------------------------------------------------------------------
	public class LantarioProb10 : DevExpress.Spreadsheet.Functions.ICustomFunction
	{

        // wrapped function in a library
#if WINDOWS64
		[DllImport("ModelRisk_Core64.dll", CharSet = CharSet.Unicode)]
#else
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]	
#endif
		public static extern byte LantarioProb10_LIBCore(
					out double rc,
					double[] x,
					int x_count,
					string lpstrDistribution,
					int[] pCumulative = null,
					int[] pBoundsMode = null,
					double[] pMin = null,
					double[] pMax = null,
					double[] pShiftValue = null,
					int idTwister = -1,
					byte[] error_bufer = null );

        // ---------------
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

		public static int BaseParametersCount = 2; 

		// --------------------------------------------------------------------------------------
		public LantarioProb10()
		{
            functionParameters = new ParameterInfo[] 
			{
				new ParameterInfo( ParameterType.Array,  ParameterAttributes.Required ) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
				new ParameterInfo( ParameterType.Value,  ParameterAttributes.Optional ) { ConvertEmptyValueToZero = false }, // Cumulative
				new ParameterInfo( ParameterType.Value,  ParameterAttributes.Optional ) { ConvertEmptyValueToZero = false }, // bounds
				new ParameterInfo( ParameterType.Value,  ParameterAttributes.Optional ) { ConvertEmptyValueToZero = false }, // minmax
			};
		}
		// -----------------------------------------------------------
		private string functionName = "LantarioProb10";
		public string Name { get { return functionName; } }

		#region IFunction Members

		ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
		private readonly ParameterInfo[] functionParameters;

		ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
		bool IFunction.Volatile { get { return true; } }

		// -----------------------------------------------------------
		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
			CDistrExtendedParams edp = null;
			double[] p_doubleArray;
			int n;

			if( !CDigitsArray.InitSingleDimArray(parameters[0], out p_doubleArray, out n) )
				return "Error: x is not valid";

			string distribExpression = "";
			if (!Utils.GetDistributionExpressionOnly(parameters[1], out distribExpression))
				return "Error: Distribution is not valid";   
		
			bool cumulative = false;

			if (parameters.Count > BaseParametersCount)
			{
				if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref cumulative)) // the first element is 0 based
					return "Error: Cumulative is not valid";

				if (parameters.Count > (BaseParametersCount + 1))
				{
					edp = new CDistrExtendedParams(parameters, BaseParametersCount, false);
					if( !edp.ReflectDistribBounds() )
						return edp.Error;
				}
			}

			int[] pCrumulative = new int[1];
			pCrumulative[0] = cumulative ? 1 : 0;

			byte res = 0;
			double rc;

			if (edp == null)
			{
				res = LantarioProb10_LIBCore(
					 out rc,
					 p_doubleArray,
					 n,
					 distribExpression,
					 pCrumulative,
					 null, null, null, null, -1,
					 error_buffer);
			}
			else
			{
				res = LantarioProb10_LIBCore(
					 out rc,
					 p_doubleArray,
					 n,
					 distribExpression,
					 pCrumulative,
					 edp.pBoundsMode, edp.pMin, edp.pMax, (edp.UseShiftValue) ? edp.pShift : null, -1,
					 error_buffer);

				edp = null;
			}
        
			if (res == 0)
				return Utils.ReturnErrorStr(ref error_buffer);

			if( rc ==  Utils.EVALUATE_RET_ZERO_PROB )
				return Utils.szero;
			if( rc == Double.MaxValue )
				return Utils.INFINITE_POSITIVE;
			else if( rc == Double.MinValue )
				return Utils.INFINITE_NEGATIVE;
			else if( Utils.is_infinity(rc) )
				return Utils.INFINITE_ALL;

			return rc;
        }
			
		string IFunction.GetName(System.Globalization.CultureInfo culture)
		{
			return functionName;
		}

		#endregion
	}

	// -------------------------------------------------------------------------------------------------------------
	public class LantarioSimulate : DevExpress.Spreadsheet.Functions.ICustomFunction
	{
		// wrapped function in a DLL
#if WINDOWS64
		[DllImport("ModelRisk_Core64.dll", CharSet = CharSet.Unicode)]
#else
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]	
#endif
		public static extern byte LantarioSimulate_LIBCore(
					double[] rc,
					int rc_len,
					int OutRows,
					int OutCols,
					string lpstrDistribution,
					double[] pU = null,
					int[] pBoundsMode = null,
					double[] pMin = null,
					double[] pMax = null,
					double[] pShiftValue = null,
					int idTwister = -1,
					byte[] error_bufer = null );

		// ---------------
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        // -------------------------------------
		public static int BaseParametersCount = 1; 

		// --------------------------------------------------------------------------------------
		public LantarioSimulate()
		{
			functionParameters = new ParameterInfo[] 
			{
			    new ParameterInfo( ParameterType.Value,  ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
				new ParameterInfo( ParameterType.Value,  ParameterAttributes.Optional ) { ConvertEmptyValueToZero = false }, // bounds
				new ParameterInfo( ParameterType.Value,  ParameterAttributes.Optional ) { ConvertEmptyValueToZero = false }, // minmax
				new ParameterInfo( ParameterType.Value,  ParameterAttributes.Optional ) { ConvertEmptyValueToZero = false }, // shift
				new ParameterInfo( ParameterType.Value,  ParameterAttributes.Optional ) { ConvertEmptyValueToZero = false } // fixed sample
			};
		}
		// -----------------------------------------------------------
		private string functionName = "LantarioSimulate";
		public string Name { get { return functionName; } }

		#region IFunction Members

		ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
		private readonly ParameterInfo[] functionParameters;

		ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
		bool IFunction.Volatile { get { return true; } }
        
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams edp = null;
            string distribExpression = "";

            // Distribution expression
            if (!Utils.GetDistributionExpressionOnly(parameters[0], out distribExpression))
                return "Error: Distribution is not valid";   

            double U = -1;

            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }

                if (parameters.Count > (BaseParametersCount + 1))
                {
                    edp = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!edp.ReflectDistribBounds())
                        return edp.Error;

                    if (edp.IsAllowedFixedTwister ())
                    {
                        if ( edp.IsStaticValue() )
                            return edp.GetStaticValue();
                    }
                }
            }

			int out_r = 1;
			int out_c = 1;
			int output_cells_count = Utils.GetOutputCellsCount( out out_r, out out_c, ref context );

			double[] pU = new double[1];
            pU[0] = U; 

            byte res = 0;
            double[] rc = new double[output_cells_count];

			if (edp == null)
			{
				res = LantarioSimulate_LIBCore(rc, output_cells_count, out_r, out_c, distribExpression, pU,
					null, null, null, null, -1, error_buffer);
			}
			else
			{
				res = LantarioSimulate_LIBCore(rc, output_cells_count, out_r, out_c, distribExpression, pU,
					edp.pBoundsMode, edp.pMin, edp.pMax, (edp.UseShiftValue) ? edp.pShift : null, -1, error_buffer);
				edp = null;
			}

			pU = null;

			if (res == 0)
				return Utils.ReturnErrorStr(ref error_buffer);

			if( output_cells_count == 1 )
				return Utils.return_distrib_value(rc[0]);

			// Prepare the resulting 2-dimensional array
			CellValue[,] results = new CellValue[out_r, out_c];

			int index = 0;
			for (int r = 0; r < out_r; ++r)
			{
				for (int c = 0; c < out_c; ++c)
					results[r, c] = Utils.return_distrib_value(rc[index++]);
			}

			return results;
        }

		string IFunction.GetName(System.Globalization.CultureInfo culture)
		{
			return functionName;
		}

		#endregion
	}

	// -------------------------------------------------------------------------------------------------------------
	public class LantarioTimeSimulate : DevExpress.Spreadsheet.Functions.ICustomFunction
	{
		// wrapped function in a DLL
#if WINDOWS64
		[DllImport("ModelRisk_Core64.dll", CharSet = CharSet.Unicode)]
#else
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]	
#endif
		public static extern byte LantarioTimeSimulate_LIBCore(
					double[] rc,
					int rc_len,
					int OutRows,
					int OutCols,
					string lpstrDistribution,
					int idTwister = -1,
					byte[] error_bufer = null);

		// ---------------
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        // -------------------------------------
		public static int BaseParametersCount = 1;  // the same as LantarioSimulate

		// --------------------------------------------------------------------------------------
		public LantarioTimeSimulate()
		{
			functionParameters = new ParameterInfo[] 
			{
			    new ParameterInfo( ParameterType.Value,  ParameterAttributes.Required) { ConvertEmptyValueToZero = false }
			};
		}
		// -----------------------------------------------------------
		private string functionName = "LantarioTimeSimulate";
		public string Name { get { return functionName; } }

		#region IFunction Members

		ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
		private readonly ParameterInfo[] functionParameters;

		ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
		bool IFunction.Volatile { get { return true; } }
        
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string distribExpression = "";

            // Distribution expression
            if (!Utils.GetDistributionExpressionOnly(parameters[0], out distribExpression))
                return "Error: Distribution is not valid";   

            // ----------------

			int out_r = 1;
			int out_c = 1;
			int output_cells_count = Utils.GetOutputCellsCount( out out_r, out out_c, ref context );

            byte res = 0;
            double[] rc = new double[output_cells_count];

			res = LantarioTimeSimulate_LIBCore(rc, output_cells_count, out_r, out_c, distribExpression, -1, error_buffer);

			if (res == 0)
				return Utils.ReturnErrorStr(ref error_buffer);

			if( output_cells_count == 1 )
				return Utils.return_distrib_value(rc[0]);

			// Prepare the resulting 2-dimensional array
			CellValue[,] results = new CellValue[out_r, out_c];

			int index = 0;
			for (int r = 0; r < out_r; ++r)
			{
				for (int c = 0; c < out_c; ++c)
					results[r, c] = Utils.return_distrib_value(rc[index++]);
			}

			return results;
        }

		string IFunction.GetName(System.Globalization.CultureInfo culture)
		{
			return functionName;
		}

		#endregion
	}

	// -------------------------------------------------------------------------------------------------------------
	public class LantarioName : DevExpress.Spreadsheet.Functions.ICustomFunction
	{
		// --------------------------------------------------------------------------------------
		public LantarioName()
		{
			functionParameters = new ParameterInfo[] 
			{
				new ParameterInfo( ParameterType.Value,  ParameterAttributes.Required ) { ConvertEmptyValueToZero = false }
			};
		}
		// -----------------------------------------------------------
		private string functionName = "LantarioName";
		public string Name { get { return functionName; } }

		#region IFunction Members

		ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
		private readonly ParameterInfo[] functionParameters;

		ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
		bool IFunction.Volatile { get { return false; } }
		
		// -----------------------------------------------------------
		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
			if (parameters.Count != 1)
				return "Error: Name is not right defined";

			string encodedDistrib = "";
			if (!Utils.coerce_to_string(parameters[0], ref encodedDistrib) || 
				String.IsNullOrEmpty(encodedDistrib))
					return "Error: Name must be a non-empty string";

			string encDistrib;
			CEncodeBoundsAndShift.encode_name(encodedDistrib, out encDistrib);
            return encDistrib;
        }

		string IFunction.GetName(System.Globalization.CultureInfo culture)
		{
			return functionName;
		}

		#endregion
	}

	// -------------------------------------------------------------------------------------------------------------
	public class LantarioPBounds : DevExpress.Spreadsheet.Functions.ICustomFunction
	{
		// --------------------------------------------------------------------------------------
		public LantarioPBounds()
		{
			functionParameters = new ParameterInfo[] 
			{
				new ParameterInfo( ParameterType.Value,  ParameterAttributes.Optional ) { ConvertEmptyValueToZero = false },
				new ParameterInfo( ParameterType.Value,  ParameterAttributes.Optional ) { ConvertEmptyValueToZero = false }
			};
		}
		// -----------------------------------------------------------
		private string functionName = "LantarioPBounds";
		public string Name { get { return functionName; } }

		#region IFunction Members

		ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
		private readonly ParameterInfo[] functionParameters;

		ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
		bool IFunction.Volatile { get { return false; } }
      
		// -----------------------------------------------------------
		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
			double minx = Double.NaN;
			double maxx = Double.NaN;

			if (parameters.Count >= 1)
			{
				if (!Utils.param_is_missing(parameters[0]))
				{
					if(!Utils.coerce_to_double(parameters[0], ref minx))
						return "LantarioPBounds error: MinX must be double value";

					if(Utils.is_infinity (minx))
						minx = Double.NaN;
				}
 
				if (parameters.Count == 2)
				{
					if (!Utils.param_is_missing(parameters[1]))
					{
						if(!Utils.coerce_to_double(parameters[1], ref maxx))
							return "LantarioPBounds error: MaxX must be double value";

						if(Utils.is_infinity (maxx))
							maxx = Double.NaN;
					}
				}
			}

			string encBounds;
			CEncodeBoundsAndShift.encode_bounds(false, minx, maxx, out encBounds);

			return encBounds;
        }

		string IFunction.GetName(System.Globalization.CultureInfo culture)
		{
			return functionName;
		}

		#endregion
	}

	// -------------------------------------------------------------------------------------------------------------
	public class LantarioShift : DevExpress.Spreadsheet.Functions.ICustomFunction
	{
		// --------------------------------------------------------------------------------------
		public LantarioShift()
		{
			functionParameters = new ParameterInfo[]
			{
				new ParameterInfo( ParameterType.Value,  ParameterAttributes.Required ) { ConvertEmptyValueToZero = false }
			};
		}

		// -----------------------------------------------------------
		private string functionName = "LantarioShift";
		public string Name { get { return functionName; } }

		#region IFunction Members

		ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
		private readonly ParameterInfo[] functionParameters;

		ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
		bool IFunction.Volatile { get { return false; } }
      
		// -----------------------------------------------------------
		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
			if (parameters.Count == 1)
			{
				double shift_value = 0;
				if(!Utils.coerce_to_double(parameters[0], ref shift_value))
					return "Error: Shift value is not valid";

				string encShift;
				CEncodeBoundsAndShift.encode_shift(shift_value, out encShift);
				return encShift;
			}
			else
			{
				return "Error: Shift value is not right defined";
			}
        }

		string IFunction.GetName(System.Globalization.CultureInfo culture)
		{
			return functionName;
		}

		#endregion
	}

	// -------------------------------------------------------------------------------------------------------------
	public class LantarioStatic : DevExpress.Spreadsheet.Functions.ICustomFunction
	{
		// --------------------------------------------------------------------------------------
		public LantarioStatic()
		{
			functionParameters = new ParameterInfo[] 
			{
				new ParameterInfo( ParameterType.Value,  ParameterAttributes.Required ) { ConvertEmptyValueToZero = false }
			};
		}

		// -----------------------------------------------------------
		private string functionName = "LantarioStatic";
		public string Name { get { return functionName; } }

		#region IFunction Members

		ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
		private readonly ParameterInfo[] functionParameters;

		ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
		bool IFunction.Volatile { get { return false; } }
      
		// -----------------------------------------------------------
		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
			if (parameters.Count == 1)
			{
				double  static_value = 0;
				if(!Utils.coerce_to_double(parameters[0], ref static_value))
					return "Error: Static value is not valid";

				string encStatic;
				CEncodeBoundsAndShift.encode_static(static_value, out encStatic);
				return encStatic;
			}
			else
			{
				return "Error: Static value is not right defined";
			}
        }

		string IFunction.GetName(System.Globalization.CultureInfo culture)
		{
			return functionName;
		}

		#endregion
	}

	// -------------------------------------------------------------------------------------------------------------
	public class LantarioXBounds : DevExpress.Spreadsheet.Functions.ICustomFunction
	{
		// --------------------------------------------------------------------------------------
		public LantarioXBounds()
		{
			functionParameters = new ParameterInfo[] 
			{
				new ParameterInfo( ParameterType.Value,  ParameterAttributes.Optional ) { ConvertEmptyValueToZero = false },
				new ParameterInfo( ParameterType.Value,  ParameterAttributes.Optional ) { ConvertEmptyValueToZero = false }
			};
		}
		// -----------------------------------------------------------
		private string functionName = "LantarioXBounds";
		public string Name { get { return functionName; } }

		#region IFunction Members

		ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
		private readonly ParameterInfo[] functionParameters;

		ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
		bool IFunction.Volatile { get { return false; } }
      
		// -----------------------------------------------------------
		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
			double minx = Double.NaN;
			double maxx = Double.NaN;

			if (parameters.Count >= 1)
			{
				if (!Utils.param_is_missing(parameters[0]))
				{
					if(!Utils.coerce_to_double(parameters[0], ref minx))
						return "LantarioXBounds error: MinX must be double value";

					if(Utils.is_infinity (minx))
						minx = Double.NaN;
				}
 
				if (parameters.Count == 2)
				{
					if (!Utils.param_is_missing(parameters[1]))
					{
						if(!Utils.coerce_to_double(parameters[1], ref maxx))
							return "LantarioXBounds error: MaxX must be double value";

						if(Utils.is_infinity (maxx))
							maxx = Double.NaN;
					}
				}
			}

			string encBounds;
			CEncodeBoundsAndShift.encode_bounds(true, minx, maxx, out encBounds);
			return encBounds;
        }

		string IFunction.GetName(System.Globalization.CultureInfo culture)
		{
			return functionName;
		}

		#endregion
	}
}
