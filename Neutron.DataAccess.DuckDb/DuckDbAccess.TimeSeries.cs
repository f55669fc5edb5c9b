/*
 * Loads one time series for a query's metric and source between two time bounds from DuckDB,
 * shaped by the query's metric type. The metric type picks a text from Resources.Strings. A pooled
 * connection then runs a prepared command whose text depends on the metric id. Rows from the
 * reader become data points through the shared ReadDataPoints helper, which is given an empty
 * value of the matching type. The returned series carries the query's metric id, source id and
 * resolution.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Threading.Tasks;
using DuckDB.NET.Data;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Neutron.Models;
using Neutron.Models.Observations;
using Neutron.Models.TimeSeries;

namespace Neutron.DataAccess.DuckDb;

public partial class DuckDbAccess :  BackgroundService, IDataAccessLayer
{
    /// <summary>
    /// Throws NotSupportedException for any metric type other than the four handled. The check
    /// happens before any connection is taken, so an unsupported type costs no database work.
    /// </summary>
    public async Task<ITimeSeries> GetTimeSeries(ITimeSeriesQuery qry, long timeStart, long timeEnd)
    {
        int? limit;
        // A FetchLimit of zero is sent as a null Int32 parameter rather than as 0. Any other
        // value, such as 500, is sent as is.
        if (qry.FetchLimit != 0)
        {
            limit = qry.FetchLimit;
        }
        else
        {
            limit = null;
        }

        string sql;
        switch (qry.MetricType)
        {
            case MetricType.Measurement:
                // The text chosen by metric type is used only as a parameter in the general branch
                // below. The two special metric ids never read it.
                sql = Resources.Strings.Get(14874);
                break;
            case MetricType.Classification:
                sql = Resources.Strings.Get(14902);
                break;
            case MetricType.Identification:
                sql = Resources.Strings.Get(14936);
                break;
            case MetricType.Image:
                sql = Resources.Strings.Get(14970);
                break;
            default:
                throw new NotSupportedException();
        }

        // The await using block disposes the connection when the method leaves, whether it returns
        // or throws.
        await using (var conn = await connectionPool.GetConnectionAsync())
        {
            DuckDBCommand? cmd = null;
            try
            {
                cmd = conn.CreateCommand();

                // Two metric ids, compared against stored strings, get their own command texts.
                // They take no sql or metric id parameters, so their first parameter is the source
                // id.
                if (qry.MetricId == Resources.Strings.Get(14986))
                {
                    cmd.CommandText = Resources.Strings.Get(15074);
                }
                else if (qry.MetricId == Resources.Strings.Get(15030))
                {
                    cmd.CommandText = Resources.Strings.Get(15624);
                }
                else
                {
                    cmd.CommandText = Resources.Strings.Get(16116);
                    // Parameters are positional, so their order matters. In this branch sql and
                    // metric id come first, followed by source id, start, end and limit.
                    cmd.Parameters.Add(new DuckDBParameter(sql));
                    cmd.Parameters.Add(new DuckDBParameter(qry.MetricId));
                }

                cmd.Parameters.Add(new DuckDBParameter(qry.SourceId));
                cmd.Parameters.Add(new DuckDBParameter(timeStart));
                cmd.Parameters.Add(new DuckDBParameter(timeEnd));
                cmd.Parameters.Add(new DuckDBParameter(DbType.Int32, limit));

                await cmd.PrepareAsync();

                await using (DbDataReader dr = await cmd.ExecuteReaderAsync())
                {
                    ITimeSeries ts = null;
                    // Each branch repeats the same steps with a different series class. It copies
                    // the query's ids and resolution, then passes a value with all-null fields to
                    // ReadDataPoints along with the reader.
                    switch (qry.MetricType)
                    {
                        case MetricType.Measurement:
                            MeasurementTimeSeries measurementTs = new MeasurementTimeSeries();
                            measurementTs.MetricId = qry.MetricId;
                            measurementTs.SourceId = qry.SourceId;
                            measurementTs.Resolution = qry.Resolution;

                            measurementTs.Data = await DuckDbAccess.ReadDataPoints(dr, new MeasurementValue(null, null, null, null));

                            ts = measurementTs;
                            break;
                        case MetricType.Classification:
                            ClassificationTimeSeries classificationTimeseries = new ClassificationTimeSeries();
                            classificationTimeseries.MetricId = qry.MetricId;
                            classificationTimeseries.SourceId = qry.SourceId;
                            classificationTimeseries.Resolution = qry.Resolution;
                            classificationTimeseries.Data = await DuckDbAccess.ReadDataPoints(dr, new ClassificationValue(null, null, null));

                            ts = classificationTimeseries;
                            break;

                        case MetricType.Identification:
                            IdentificationTimeSeries identTs = new IdentificationTimeSeries();
                            identTs.MetricId = qry.MetricId;
                            identTs.SourceId = qry.SourceId;
                            identTs.Resolution = qry.Resolution;
                            identTs.Data = await DuckDbAccess.ReadDataPoints(dr, new IdentificationValue(null, null, null));

                            ts = identTs;
                            break;

                        case MetricType.Image:
                            ImageTimeSeries imageTs = new ImageTimeSeries();
                            imageTs.MetricId = qry.MetricId;
                            imageTs.SourceId = qry.SourceId;
                            imageTs.Resolution = qry.Resolution;
                            imageTs.Data = await DuckDbAccess.ReadDataPoints(dr, new ImageValue(null, null, null));

                            ts = imageTs;
                            break;

                        default:
                            throw new NotSupportedException();
                    }

                    return ts;
                }
            }
            finally
            {
                // cmd stays null if CreateCommand throws, so this check skips disposal in that
                // case. The command is disposed before the connection's await using block ends.
                if (cmd != null)
                {
                    await cmd.DisposeAsync();
                }
            }
        }
    }
}
