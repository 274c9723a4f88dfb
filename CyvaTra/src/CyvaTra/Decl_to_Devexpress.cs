/*
 * Five DevExpress spreadsheet custom functions each check a fixed set of numeric arguments in
 * order and return formula text built from them, not a computed number. Evaluate coerces each
 * required argument with Utils.coerce_to_double, formats it with Utils.dbl_to_str_no_lastzeros,
 * and joins the pieces with Utils.list_delimiter between a name prefix and a closing parenthesis.
 * When more than the required arguments are passed, CDistrExtendedParams reads the extra ones from
 * the first optional index on, checks them through ReflectDistribBounds, and adds its own text
 * before the parenthesis. A failed coercion ends evaluation with a text value that starts with
 * "Error:". A failed bounds check returns DistrParams.Error instead.
 */
using System;
using System.Collections.Generic;

using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

using CyvaTra;

namespace CyvaTra
{
             /// <summary>
             /// Spreadsheet function that checks three numeric arguments and returns the text of a
             /// LantarioStudent3 formula, with optional bounds and settings appended.
             /// </summary>
             public class LantarioStudent3Object : ICustomFunction
             {
                     /// <summary>
                     /// Built once per instance in the constructor, and its order matches the
                     /// indexes Evaluate reads: entries 0 to 2 are mu, sigma and nu. The three
                     /// optional entries are the ones CDistrExtendedParams reads from index
                     /// BaseParametersCount onward.
                     /// </summary>
                     private readonly ParameterInfo[] functionParameters;
                     /// <summary>
                     /// Both Name and GetName report this value to the spreadsheet. It differs from
                     /// the "LantarioStudent3(" prefix written into the result, so the registered
                     /// function name and the emitted formula text can be changed independently.
                     /// </summary>
                     private string functionName = "LantarioStudent3Object";
                     static private byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
                     /// <summary>
                     /// Must equal the number of Required entries in functionParameters and the
                     /// number of fixed indexes Evaluate reads. It serves both as the threshold
                     /// that tells whether optional arguments were passed and as the start index
                     /// given to CDistrExtendedParams. It is public static and not readonly, so a
                     /// change here affects every instance.
                     /// </summary>
                     public static int BaseParametersCount = 3;
                     /// <summary>
                     /// Precision passed to dbl_to_str_no_lastzeros for every argument value
                     /// written into the formula text. As a static field it is shared by all
                     /// instances of this class.
                     /// </summary>
                     public static int PARAM_VIEW_PRECISION = 15;
                     /// <summary>
                     /// Declares three required and three optional value parameters.
                     /// ConvertEmptyValueToZero is false on each, so an empty cell reaches Evaluate
                     /// as an empty value rather than as 0, and coerce_to_double decides whether to
                     /// accept it.
                     /// </summary>
                     public LantarioStudent3Object()
                     {
                            functionParameters = new ParameterInfo[] 
                            {
                                 new ParameterInfo(ParameterType.Value, ParameterAttributes.Required){ ConvertEmptyValueToZero = false },
                                 new ParameterInfo(ParameterType.Value, ParameterAttributes.Required){ ConvertEmptyValueToZero = false },
                                 new ParameterInfo(ParameterType.Value, ParameterAttributes.Required){ ConvertEmptyValueToZero = false },
                                 new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
                                 new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
                                 new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false }
                            };
                     }

                     public string Name 
                     {
                            get { return functionName; }
                     }

                     /// <summary>
                     /// Returns the same array on every call, so the spreadsheet sees a fixed
                     /// signature of six parameters.
                     /// </summary>
                     ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

                     ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }

                     /// <summary>
                     /// Not volatile: the result depends only on the arguments, so the cell needs
                     /// recalculating only when one of its inputs changes.
                     /// </summary>
                     bool IFunction.Volatile { get { return false; } }

                     /// <summary>
                     /// Builds the result left to right in res. Each required value is coerced,
                     /// formatted into tmps and appended, followed by the delimiter for all but the
                     /// last. The first argument that fails coercion decides the message: with
                     /// invalid mu and sigma the result is "Error: mu is not valid". Optional
                     /// arguments are examined only after all three required ones pass.
                     /// </summary>
                     ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
                     {
                            string res = "LantarioStudent3(";
                            // Reused scratch string. Each dbl_to_str_no_lastzeros call writes the
                            // newly formatted value through the ref argument just before it is
                            // appended.
                            string tmps = "";
                            // Created only inside the optional-argument branch, so it stays null
                            // when the caller passes just the three required values.
                            CDistrExtendedParams DistrParams = null;
                            double mu = 0;
                            // coerce_to_double reports success through its return value and writes
                            // the number through the ref argument. On failure the partly built res
                            // is dropped and the error text becomes the cell value.
                            if( !Utils.coerce_to_double(parameters[0], ref mu) ) 
                                return "Error: mu is not valid";
                            else 
                            {
                                     Utils.dbl_to_str_no_lastzeros(ref tmps,mu, PARAM_VIEW_PRECISION);
                                     tmps.Trim();
                                     res += tmps;
                                     // The separator comes from Utils.list_delimiter rather than a
                                     // literal comma, so every value in the emitted text is
                                     // separated by that setting.
                                     res += Utils.list_delimiter;
                                     double sigma = 0;
                                     if( !Utils.coerce_to_double(parameters[1], ref sigma) ) 
                                          return "Error: sigma is not valid";
                                     else 
                                     {
                                          Utils.dbl_to_str_no_lastzeros(ref tmps,sigma, PARAM_VIEW_PRECISION);
                                          tmps.Trim();
                                          res += tmps;
                                          res += Utils.list_delimiter;
                                          double nu = 0;
                                          if( !Utils.coerce_to_double(parameters[2], ref nu) ) 
                                               return "Error: nu is not valid";
                                          else 
                                          {
                                               Utils.dbl_to_str_no_lastzeros(ref tmps,nu, PARAM_VIEW_PRECISION);
                                               tmps.Trim();
                                               res += tmps;
                                               // Count exceeds BaseParametersCount only when the
                                               // caller passed at least one optional argument.
                                               // Without any, the formula text closes right after
                                               // nu, for example "LantarioStudent3(0,1,5)" when the
                                               // delimiter is a comma and the three values format
                                               // as 0, 1 and 5.
                                               if(parameters.Count > BaseParametersCount) 
                                               {
                                                    // Reads the optional arguments starting at index
                                                    // BaseParametersCount, which is 3 here, the fourth
                                                    // argument.
                                                    DistrParams = new CDistrExtendedParams(parameters, BaseParametersCount, true);
                                                    // If the optional settings fail
                                                    // ReflectDistribBounds, its Error value is returned
                                                    // instead of the formula text, so none of the text
                                                    // built so far reaches the cell.
                                                    if( !DistrParams.ReflectDistribBounds() ) return DistrParams.Error;
                                                    // No delimiter is appended after nu before this
                                                    // call, so any separator between nu and the extra
                                                    // settings has to come from MakeString's own text.
                                                    res += DistrParams.MakeString();
                                               }
                                               // The closing parenthesis is appended on both paths,
                                               // after any text from MakeString.
                                               res += ")";
                                               return res;
                                          }
                                     }
                            }
                     }

                     /// <summary>
                     /// The culture argument is ignored, so every locale sees the same function
                     /// name.
                     /// </summary>
                     string IFunction.GetName(System.Globalization.CultureInfo culture)
                     {
                         return functionName;
                     }
             }

             /// <summary>
             /// Single-argument variant that takes only nu and builds LantarioStudent formula text;
             /// its last three parameters are optional.
             /// </summary>
             public class LantarioStudentObject : ICustomFunction
             {
                     /// <summary>
                     /// Four entries: nu is first and required, and the three optional ones are
                     /// read by CDistrExtendedParams from index 1.
                     /// </summary>
                     private readonly ParameterInfo[] functionParameters;
                     private string functionName = "LantarioStudentObject";
                     static private byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
                     /// <summary>
                     /// Only nu is fixed, so any second argument already counts as optional input.
                     /// This must stay 1 to match the single Required entry and the single index
                     /// Evaluate reads directly.
                     /// </summary>
                     public static int BaseParametersCount = 1;
                     public static int PARAM_VIEW_PRECISION = 15;
                     /// <summary>
                     /// ConvertEmptyValueToZero is false, so an empty nu cell is not turned into 0
                     /// before coerce_to_double sees it.
                     /// </summary>
                     public LantarioStudentObject()
                     {
                            functionParameters = new ParameterInfo[] 
                            {
                                 new ParameterInfo(ParameterType.Value, ParameterAttributes.Required){ ConvertEmptyValueToZero = false },
                                 new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
                                 new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
                                 new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false }
                            };
                     }

                     public string Name 
                     {
                            get { return functionName; }
                     }

                     ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

                     ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }

                     bool IFunction.Volatile { get { return false; } }

                     /// <summary>
                     /// Same steps as the three-argument Student function, but with a single fixed
                     /// value. No delimiter is written because nu is the only required argument,
                     /// and a failure returns text at once.
                     /// </summary>
                     ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
                     {
                            string res = "LantarioStudent(";
                            string tmps = "";
                            CDistrExtendedParams DistrParams = null;
                            double nu = 0;
                            // An invalid nu ends evaluation immediately with "Error: nu is not
                            // valid", and no optional argument is read.
                            if( !Utils.coerce_to_double(parameters[0], ref nu) ) 
                                return "Error: nu is not valid";
                            else 
                            {
                                     Utils.dbl_to_str_no_lastzeros(ref tmps,nu, PARAM_VIEW_PRECISION);
                                     tmps.Trim();
                                     res += tmps;
                                     // With only nu supplied the result is, for example,
                                     // "LantarioStudent(5)" when nu formats as 5.
                                     if(parameters.Count > BaseParametersCount) 
                                     {
                                          // With BaseParametersCount at 1, the extended parameters
                                          // start at the second argument. A call with two
                                          // arguments hands only the second one to
                                          // CDistrExtendedParams.
                                          DistrParams = new CDistrExtendedParams(parameters, BaseParametersCount, true);
                                          // A failed bounds check wins over the text already
                                          // built, which is discarded.
                                          if( !DistrParams.ReflectDistribBounds() ) return DistrParams.Error;
                                          res += DistrParams.MakeString();
                                     }
                                     // Closes the formula text after nu, or after MakeString's
                                     // text when optional arguments were given.
                                     res += ")";
                                     return res;
                            }
                     }

                     /// <summary>
                     /// The culture is ignored, and the returned name matches the Name property.
                     /// </summary>
                     string IFunction.GetName(System.Globalization.CultureInfo culture)
                     {
                         return functionName;
                     }
             }

             /// <summary>
             /// Seven required arguments, three x values preceded by MinimumX and followed by three
             /// p values, build LantarioThreePercentiles formula text.
             /// </summary>
             public class LantarioThreePercentilesObject : ICustomFunction
             {
                     /// <summary>
                     /// Ten entries. MinimumX, x1, x2, x3, p1, p2 and p3 are required and sit at
                     /// indexes 0 to 6. The last three are optional and reach CDistrExtendedParams.
                     /// </summary>
                     private readonly ParameterInfo[] functionParameters;
                     private string functionName = "LantarioThreePercentilesObject";
                     static private byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
                     /// <summary>
                     /// Matches the seven Required entries, so optional arguments begin at index 7.
                     /// Count must exceed 7 before any of them is read.
                     /// </summary>
                     public static int BaseParametersCount = 7;
                     /// <summary>
                     /// Shared by all instances and applied to each of the seven fixed values.
                     /// </summary>
                     public static int PARAM_VIEW_PRECISION = 15;
                     /// <summary>
                     /// Empty cells are passed through as empty rather than as 0 for all ten
                     /// parameters, so a blank x or p cell goes to coerce_to_double as it is.
                     /// </summary>
                     public LantarioThreePercentilesObject()
                     {
                            functionParameters = new ParameterInfo[] 
                            {
                                 new ParameterInfo(ParameterType.Value, ParameterAttributes.Required){ ConvertEmptyValueToZero = false },
                                 new ParameterInfo(ParameterType.Value, ParameterAttributes.Required){ ConvertEmptyValueToZero = false },
                                 new ParameterInfo(ParameterType.Value, ParameterAttributes.Required){ ConvertEmptyValueToZero = false },
                                 new ParameterInfo(ParameterType.Value, ParameterAttributes.Required){ ConvertEmptyValueToZero = false },
                                 new ParameterInfo(ParameterType.Value, ParameterAttributes.Required){ ConvertEmptyValueToZero = false },
                                 new ParameterInfo(ParameterType.Value, ParameterAttributes.Required){ ConvertEmptyValueToZero = false },
                                 new ParameterInfo(ParameterType.Value, ParameterAttributes.Required){ ConvertEmptyValueToZero = false },
                                 new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
                                 new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
                                 new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false }
                            };
                     }

                     public string Name 
                     {
                            get { return functionName; }
                     }

                     ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

                     ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }

                     bool IFunction.Volatile { get { return false; } }

                     /// <summary>
                     /// Seven nested checks run in fixed order, each appending its formatted value
                     /// and a delimiter, except after p3. Example: with a comma delimiter, values
                     /// that format as 0, 1, 2, 3, 0.1, 0.5 and 0.9, and no optional arguments, the
                     /// result is "LantarioThreePercentiles(0,1,2,3,0.1,0.5,0.9)".
                     /// </summary>
                     ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
                     {
                            string res = "LantarioThreePercentiles(";
                            string tmps = "";
                            CDistrExtendedParams DistrParams = null;
                            double MinimumX = 0;
                            // Error messages follow argument position: index 0 is MinimumX, 1 to 3
                            // are x1 to x3, and 4 to 6 are p1 to p3. A bad fifth argument
                            // therefore gives "Error: p1 is not valid".
                            if( !Utils.coerce_to_double(parameters[0], ref MinimumX) ) 
                                return "Error: MinimumX is not valid";
                            else 
                            {
                                     Utils.dbl_to_str_no_lastzeros(ref tmps,MinimumX, PARAM_VIEW_PRECISION);
                                     tmps.Trim();
                                     res += tmps;
                                     res += Utils.list_delimiter;
                                     double x1 = 0;
                                     if( !Utils.coerce_to_double(parameters[1], ref x1) ) 
                                          return "Error: x1 is not valid";
                                     else 
                                     {
                                          Utils.dbl_to_str_no_lastzeros(ref tmps,x1, PARAM_VIEW_PRECISION);
                                          tmps.Trim();
                                          res += tmps;
                                          res += Utils.list_delimiter;
                                          double x2 = 0;
                                          if( !Utils.coerce_to_double(parameters[2], ref x2) ) 
                                               return "Error: x2 is not valid";
                                          else 
                                          {
                                               Utils.dbl_to_str_no_lastzeros(ref tmps,x2, PARAM_VIEW_PRECISION);
                                               tmps.Trim();
                                               res += tmps;
                                               res += Utils.list_delimiter;
                                               double x3 = 0;
                                               if( !Utils.coerce_to_double(parameters[3], ref x3) ) 
                                                    return "Error: x3 is not valid";
                                               else 
                                               {
                                                    Utils.dbl_to_str_no_lastzeros(ref tmps,x3, PARAM_VIEW_PRECISION);
                                                    tmps.Trim();
                                                    res += tmps;
                                                    res += Utils.list_delimiter;
                                                    double p1 = 0;
                                                    // Only coercion is checked here. This method does
                                                    // not compare the p values with a range, or the x
                                                    // values with each other.
                                                    if( !Utils.coerce_to_double(parameters[4], ref p1) ) 
                                                         return "Error: p1 is not valid";
                                                    else 
                                                    {
                                                         Utils.dbl_to_str_no_lastzeros(ref tmps,p1, PARAM_VIEW_PRECISION);
                                                         tmps.Trim();
                                                         res += tmps;
                                                         res += Utils.list_delimiter;
                                                         double p2 = 0;
                                                         if( !Utils.coerce_to_double(parameters[5], ref p2) ) 
                                                              return "Error: p2 is not valid";
                                                         else 
                                                         {
                                                              Utils.dbl_to_str_no_lastzeros(ref tmps,p2, PARAM_VIEW_PRECISION);
                                                              tmps.Trim();
                                                              res += tmps;
                                                              res += Utils.list_delimiter;
                                                              double p3 = 0;
                                                              // p3 is the last fixed value, so no delimiter
                                                              // follows it. The next text is either MakeString's
                                                              // output or the closing parenthesis.
                                                              if( !Utils.coerce_to_double(parameters[6], ref p3) ) 
                                                                   return "Error: p3 is not valid";
                                                              else 
                                                              {
                                                                   Utils.dbl_to_str_no_lastzeros(ref tmps,p3, PARAM_VIEW_PRECISION);
                                                                   tmps.Trim();
                                                                   res += tmps;
                                                                   // A count above 7 means at least one of the three
                                                                   // optional arguments was supplied.
                                                                   if(parameters.Count > BaseParametersCount) 
                                                                   {
                                                                        // Hands the whole argument list to
                                                                        // CDistrExtendedParams with the start index 7, so it
                                                                        // reads only the optional part.
                                                                        DistrParams = new CDistrExtendedParams(parameters, BaseParametersCount, true);
                                                                        // A failed bounds check returns its own Error text,
                                                                        // after all seven fixed values were already
                                                                        // accepted.
                                                                        if( !DistrParams.ReflectDistribBounds() ) return DistrParams.Error;
                                                                        res += DistrParams.MakeString();
                                                                   }
                                                                   // Appended last on both paths, so the parenthesis
                                                                   // always closes the formula text.
                                                                   res += ")";
                                                                   return res;
                                                              }
                                                         }
                                                    }
                                               }
                                          }
                                     }
                            }
                     }

                     /// <summary>
                     /// Same name for every culture, matching the Name property.
                     /// </summary>
                     string IFunction.GetName(System.Globalization.CultureInfo culture)
                     {
                         return functionName;
                     }
             }

             /// <summary>
             /// Four required arguments, minimum, mode, X and P, build LantarioThreePointEstimate
             /// formula text.
             /// </summary>
             public class LantarioThreePointEstimateObject : ICustomFunction
             {
                     /// <summary>
                     /// Seven entries: minimum, mode, X and P are required at indexes 0 to 3, and
                     /// three optional settings follow.
                     /// </summary>
                     private readonly ParameterInfo[] functionParameters;
                     private string functionName = "LantarioThreePointEstimateObject";
                     static private byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
                     /// <summary>
                     /// Must match the four Required entries. Optional arguments, when present,
                     /// start at index 4.
                     /// </summary>
                     public static int BaseParametersCount = 4;
                     public static int PARAM_VIEW_PRECISION = 15;
                     /// <summary>
                     /// With ConvertEmptyValueToZero false on every parameter, an empty required
                     /// cell is not silently read as 0.
                     /// </summary>
                     public LantarioThreePointEstimateObject()
                     {
                            functionParameters = new ParameterInfo[] 
                            {
                                 new ParameterInfo(ParameterType.Value, ParameterAttributes.Required){ ConvertEmptyValueToZero = false },
                                 new ParameterInfo(ParameterType.Value, ParameterAttributes.Required){ ConvertEmptyValueToZero = false },
                                 new ParameterInfo(ParameterType.Value, ParameterAttributes.Required){ ConvertEmptyValueToZero = false },
                                 new ParameterInfo(ParameterType.Value, ParameterAttributes.Required){ ConvertEmptyValueToZero = false },
                                 new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
                                 new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
                                 new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false }
                            };
                     }

                     public string Name 
                     {
                            get { return functionName; }
                     }

                     ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

                     ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }

                     bool IFunction.Volatile { get { return false; } }

                     /// <summary>
                     /// Appends minimum, mode, X and P in that order, with the delimiter between
                     /// them. Example: with a comma delimiter, values that format as 0, 5, 10 and
                     /// 0.9, and no optional arguments, the result is
                     /// "LantarioThreePointEstimate(0,5,10,0.9)".
                     /// </summary>
                     ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
                     {
                            string res = "LantarioThreePointEstimate(";
                            string tmps = "";
                            CDistrExtendedParams DistrParams = null;
                            double minimum = 0;
                            // The checks run in argument order. When both minimum and mode are
                            // invalid, only "Error: minimum is not valid" is returned.
                            if( !Utils.coerce_to_double(parameters[0], ref minimum) ) 
                                return "Error: minimum is not valid";
                            else 
                            {
                                     Utils.dbl_to_str_no_lastzeros(ref tmps,minimum, PARAM_VIEW_PRECISION);
                                     tmps.Trim();
                                     res += tmps;
                                     res += Utils.list_delimiter;
                                     double mode = 0;
                                     if( !Utils.coerce_to_double(parameters[1], ref mode) ) 
                                          return "Error: mode is not valid";
                                     else 
                                     {
                                          Utils.dbl_to_str_no_lastzeros(ref tmps,mode, PARAM_VIEW_PRECISION);
                                          tmps.Trim();
                                          res += tmps;
                                          res += Utils.list_delimiter;
                                          double X = 0;
                                          if( !Utils.coerce_to_double(parameters[2], ref X) ) 
                                               return "Error: X is not valid";
                                          else 
                                          {
                                               Utils.dbl_to_str_no_lastzeros(ref tmps,X, PARAM_VIEW_PRECISION);
                                               tmps.Trim();
                                               res += tmps;
                                               res += Utils.list_delimiter;
                                               double P = 0;
                                               // P is the last fixed value, so no delimiter is
                                               // appended after it.
                                               if( !Utils.coerce_to_double(parameters[3], ref P) ) 
                                                    return "Error: P is not valid";
                                               else 
                                               {
                                                    Utils.dbl_to_str_no_lastzeros(ref tmps,P, PARAM_VIEW_PRECISION);
                                                    tmps.Trim();
                                                    res += tmps;
                                                    // True only when at least one optional argument
                                                    // follows the four required ones.
                                                    if(parameters.Count > BaseParametersCount) 
                                                    {
                                                         // Reads the optional arguments from index 4 onward.
                                                         DistrParams = new CDistrExtendedParams(parameters, BaseParametersCount, true);
                                                         // A failed bounds check replaces the whole result
                                                         // with DistrParams.Error.
                                                         if( !DistrParams.ReflectDistribBounds() ) return DistrParams.Error;
                                                         res += DistrParams.MakeString();
                                                    }
                                                    // The closing parenthesis is added after any
                                                    // optional text, on both paths.
                                                    res += ")";
                                                    return res;
                                               }
                                          }
                                     }
                            }
                     }

                     /// <summary>
                     /// The culture is not used, so the name is the same in every locale.
                     /// </summary>
                     string IFunction.GetName(System.Globalization.CultureInfo culture)
                     {
                         return functionName;
                     }
             }

             /// <summary>
             /// Four required arguments, alpha, beta, minimum and maximum, build
             /// LantarioThreePointLN formula text.
             /// </summary>
             public class LantarioThreePointLNObject : ICustomFunction
             {
                     /// <summary>
                     /// Seven entries: alpha, beta, minimum and maximum are required at indexes 0
                     /// to 3, followed by three optional settings.
                     /// </summary>
                     private readonly ParameterInfo[] functionParameters;
                     private string functionName = "LantarioThreePointLNObject";
                     static private byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
                     /// <summary>
                     /// Equal to the four Required entries. It is also the index where
                     /// CDistrExtendedParams starts reading.
                     /// </summary>
                     public static int BaseParametersCount = 4;
                     public static int PARAM_VIEW_PRECISION = 15;
                     /// <summary>
                     /// Each parameter keeps empty cells as empty instead of turning them into 0,
                     /// so coerce_to_double sees what was actually in the cell.
                     /// </summary>
                     public LantarioThreePointLNObject()
                     {
                            functionParameters = new ParameterInfo[] 
                            {
                                 new ParameterInfo(ParameterType.Value, ParameterAttributes.Required){ ConvertEmptyValueToZero = false },
                                 new ParameterInfo(ParameterType.Value, ParameterAttributes.Required){ ConvertEmptyValueToZero = false },
                                 new ParameterInfo(ParameterType.Value, ParameterAttributes.Required){ ConvertEmptyValueToZero = false },
                                 new ParameterInfo(ParameterType.Value, ParameterAttributes.Required){ ConvertEmptyValueToZero = false },
                                 new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
                                 new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
                                 new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false }
                            };
                     }

                     public string Name 
                     {
                            get { return functionName; }
                     }

                     ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

                     ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }

                     bool IFunction.Volatile { get { return false; } }

                     /// <summary>
                     /// Appends alpha, beta, minimum and maximum in that order, separated by the
                     /// delimiter. Example: with a comma delimiter, values that format as 2, 3, 0
                     /// and 10, and no optional arguments, the result is
                     /// "LantarioThreePointLN(2,3,0,10)".
                     /// </summary>
                     ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
                     {
                            string res = "LantarioThreePointLN(";
                            string tmps = "";
                            CDistrExtendedParams DistrParams = null;
                            double alpha = 0;
                            // The first invalid argument, checked from alpha onward, decides which
                            // error text is returned. No later argument is coerced.
                            if( !Utils.coerce_to_double(parameters[0], ref alpha) ) 
                                return "Error: alpha is not valid";
                            else 
                            {
                                     Utils.dbl_to_str_no_lastzeros(ref tmps,alpha, PARAM_VIEW_PRECISION);
                                     tmps.Trim();
                                     res += tmps;
                                     res += Utils.list_delimiter;
                                     double beta = 0;
                                     if( !Utils.coerce_to_double(parameters[1], ref beta) ) 
                                          return "Error: beta is not valid";
                                     else 
                                     {
                                          Utils.dbl_to_str_no_lastzeros(ref tmps,beta, PARAM_VIEW_PRECISION);
                                          tmps.Trim();
                                          res += tmps;
                                          res += Utils.list_delimiter;
                                          double minimum = 0;
                                          if( !Utils.coerce_to_double(parameters[2], ref minimum) ) 
                                               return "Error: minimum is not valid";
                                          else 
                                          {
                                               Utils.dbl_to_str_no_lastzeros(ref tmps,minimum, PARAM_VIEW_PRECISION);
                                               tmps.Trim();
                                               res += tmps;
                                               res += Utils.list_delimiter;
                                               double maximum = 0;
                                               // minimum and maximum are only coerced here. This
                                               // method does not check that one is below the other.
                                               if( !Utils.coerce_to_double(parameters[3], ref maximum) ) 
                                                    return "Error: maximum is not valid";
                                               else 
                                               {
                                                    Utils.dbl_to_str_no_lastzeros(ref tmps,maximum, PARAM_VIEW_PRECISION);
                                                    tmps.Trim();
                                                    res += tmps;
                                                    // A count above 4 means optional settings were
                                                    // passed and must be checked before the text is
                                                    // closed.
                                                    if(parameters.Count > BaseParametersCount) 
                                                    {
                                                         // Starts reading the optional arguments at the fifth
                                                         // position, index 4.
                                                         DistrParams = new CDistrExtendedParams(parameters, BaseParametersCount, true);
                                                         // A failed bounds check returns its Error value
                                                         // instead of the formula text.
                                                         if( !DistrParams.ReflectDistribBounds() ) return DistrParams.Error;
                                                         res += DistrParams.MakeString();
                                                    }
                                                    // Closes the formula text after maximum, or after
                                                    // MakeString's text when optional arguments were
                                                    // given.
                                                    res += ")";
                                                    return res;
                                               }
                                          }
                                     }
                            }
                     }

                     /// <summary>
                     /// The culture argument is ignored, so the name matches the Name property in
                     /// every locale.
                     /// </summary>
                     string IFunction.GetName(System.Globalization.CultureInfo culture)
                     {
                         return functionName;
                     }
             }
}
