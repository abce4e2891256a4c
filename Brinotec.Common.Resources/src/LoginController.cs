namespace Brinotec.Common.Resources
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Web;
    using System.Web.Http;
    using System.Web.Security;
    using Brinotec.Common.Models;
    using Brinotec.Common.Services;
    using Brinotec.Infrastructure;
    using Brinotec.Infrastructure.Service;
    using Ninject;
    using Ninject.Web.Common;
    using Brinotec.Infrastructure.Repository;
    using Brinotec.Infrastructure.Domain;
    using Brinotec.Infrastructure.Core;
    using Brinotec.Infrastructure.Documentation;
    using Brinotec.Infrastructure.Util;
    using Brinotec.Common.Domain;

    /// <summary>
    /// Encapulates set of login operations on a MasterFile.User entity
    /// </summary>
    public class LoginController : ApiController
    {
        /// <summary>   The FAC. </summary>
        private readonly IFacilityConfigurationService facilityConfigurationService;

        /// <summary>
        /// The repository.
        /// </summary>
        private IQueryRepository repository;

        /// <summary>
        /// The container for Dependency Injection.
        /// </summary>
        private readonly IKernel container;

        /// <summary>   The role mapping. </summary>
        private readonly IRoleMappingService roleMapping;

        /// <summary>
        ///  The context holding user and facility data.
        /// </summary>
        private readonly RequestContext context;

        /// <summary>   The site parameters. </summary>
        private ISiteParameters siteParameters;

        /// <summary>
        /// The unit of work.
        /// </summary>
        private IUnitOfWork unitOfWork;

        /// <summary>
        /// The authentication service.
        /// </summary>
        private IAuthenticationService authenticationService;

        /// <summary>
        /// Initializes a new instance of the <see cref="LoginController" /> class.
        /// </summary>
        /// <param name="container">The container containing the services and repositories.</param>
        /// <param name="facilityConfigurationService">The facility configuration service.</param>
        /// <param name="roleMapping">The role mapping.</param>
        /// <param name="context">The context.</param>
        public LoginController(IKernel container, IFacilityConfigurationService facilityConfigurationService, IRoleMappingService roleMapping, RequestContext context)
        {
            this.facilityConfigurationService = facilityConfigurationService;
            this.roleMapping = roleMapping;
            this.context = context;
            this.container = container;
        }

        #region POST methods

        /// <summary>
        /// Validates the user and begins login user session.
        /// </summary>
        /// <param name="credentials">he credentials.</param>
        /// <returns>The validated user</returns>
        [ApiDoc("Validate user and begin log in process")]
        [ApiParameterDoc("credentials", "")]
        public User Post(Credentials credentials)
        {
            var facilityConfiguration = this.facilityConfigurationService.Get(credentials.FacilityId);

            if (facilityConfiguration == null)
            {
                throw new ArgumentNullException("credentials");
            }

            //set the context for the rest of the application
            string facilityId = credentials.FacilityId.Contains('T') ? credentials.FacilityId.Remove(0, 1) : credentials.FacilityId;
            this.context.Initialize(facilityConfiguration.Id, facilityId, null);

            this.authenticationService = container.Get<IAuthenticationService>();
            IBusaTrackingService busaTrackingService = container.Get<IBusaTrackingService>();
            string validatedUserId = this.authenticationService.ValidateUser(credentials.AccessCode, credentials.VerifyCode, facilityId);


            this.unitOfWork = container.Get<IUnitOfWork>();

            string[] msg = validatedUserId.Split(new Char[] { '^' });
            long returnedUserId = Convert.ToInt64(msg[0]);

            if (returnedUserId <= 0)
            {
                //track failed login
                if(msg.Length > 1)
                {
                    busaTrackingService.SetBusaTracking(msg[1].ToString(), facilityId, "", "AuthenticateUser", "Failed System Login|TYPE~L|RSLT~F|BPRM141", "Q");
                }
                FormsAuthentication.SignOut();

                return new User { Id = returnedUserId.ToString() };
            }

            this.repository = container.Get<IQueryRepository>();

            //track successful login
            busaTrackingService.SetBusaTracking(returnedUserId.ToString(), facilityId, "", "AuthenticateUser", "Successful System Login|TYPE~L|RSLT~S|BPRM140", "Q");
            Brinotec.Common.Domain.AuthenticatedUser validatedUser = this.repository.Query<Brinotec.Common.Domain.AuthenticatedUser>().FirstOrDefault(x => x.Id == returnedUserId);

            var divisions = validatedUser.AccessibleDivisions.Select(x => x.Division.ID.ToString(CultureInfo.InvariantCulture)).ToList();
            var roles = validatedUser.GetRoles(this.roleMapping).ToList();

            UserDataCookie data = new UserDataCookie(facilityConfiguration.Id, returnedUserId.ToString(CultureInfo.InvariantCulture), divisions, roles);
            FormsAuthenticationTicket authTicket = new FormsAuthenticationTicket(1, credentials.AccessCode, DateTime.Now, DateTime.Now.AddMinutes(1000), false, data.ToString());
            HttpCookie authCookie = new HttpCookie(FormsAuthentication.FormsCookieName, FormsAuthentication.Encrypt(authTicket));

            //The client's HTTP stack sends the cookie; no script reads it.
            authCookie.HttpOnly = true;

            HttpContext.Current.Response.AppendCookie(authCookie);

            var user = new User
            {
                Name = validatedUser.Name,
                Id = validatedUser.Id.ToString(CultureInfo.InvariantCulture)
            };

            var site = this.repository.Query<MasParameters>().SingleOrDefault(x => x.ID == 1);
            if (site != null && site.RestrictPatientRecordAccess)
            {
                user.SSN = validatedUser.SSN;
            }

            user.Roles.AddRange(roles);

            foreach (var division in validatedUser.AccessibleDivisions.Select(accessibleDivision => accessibleDivision.Division).Where(div => div != null))
            {
                user.AccessibleDivisions.Add(new Institution { ID = division.ID, Name = division.Name, ShortName = division.ShortName, StationNumber = division.StationNumber });
            }

            var defaultDivision = validatedUser.AccessibleDivisions.FirstOrDefault(x => x.Default);

            user.DefaultDivision = defaultDivision != null ? user.AccessibleDivisions.First(x => x.ID == defaultDivision.Division.ID) : user.AccessibleDivisions.First(x => x.ID.ToString() == facilityId);

            this.siteParameters = container.Get<ISiteParameters>();

            // Use user site specific Lock time.  
            if (validatedUser.LockTime != null)
            {
                user.LockTime = validatedUser.LockTime.Value;
            }
            else
            {
                user.LockTime = siteParameters.GetSystemLockTime();
            }

            user.LogoutTime = siteParameters.GetSystemLogoutTime();

            //there is a dependency in the services for UserId in the request scope ... so updating this scope once it has been set
            this.context.Initialize(facilityConfiguration.Id, facilityId, returnedUserId, roles);
            return user;
        }
        #endregion
    }
}
