// DatePicker's calendar (en-US): a month to pick a day from, written into the target box.

// Writes a date in a format such as dd/mm/yyyy (mm is the month).
function formatCalendarDate(date, format) {
    function pad(n) { return (n < 10 ? '0' : '') + n; }
    return format.replace('dd', pad(date.getDate())).replace('mm', pad(date.getMonth() + 1)).replace('yyyy', date.getFullYear());
}

// Shows the month of startDate beside the image (left, top: its offset); a day picked is written
// into target in the given format.
function popUpCalendar(image, target, format, left, top, startDate) {
    var shown = new Date(startDate);
    if (isNaN(shown.getTime()))
        shown = new Date();
    var box = document.getElementById('popCalendar');
    if (!box) {
        box = document.createElement('div');
        box.id = 'popCalendar';
        box.style.position = 'absolute';
        box.style.background = 'white';
        box.style.border = '1px solid gray';
        document.body.appendChild(box);
    }
    var rect = image.getBoundingClientRect();
    box.style.left = (rect.left + window.scrollX + left) + 'px';
    box.style.top = (rect.top + window.scrollY + top) + 'px';

    function show() {
        var first = new Date(shown.getFullYear(), shown.getMonth(), 1);
        var html = '<table><tr><td><a href="#" data-move="-1">&lt;</a></td><td colspan="5" align="center">'
            + first.toLocaleString('en-US', { month: 'long', year: 'numeric' })
            + '</td><td><a href="#" data-move="1">&gt;</a></td></tr><tr>';
        for (var i = 0; i < first.getDay(); i++)
            html += '<td></td>';
        for (var day = first; day.getMonth() == first.getMonth(); day = new Date(day.getFullYear(), day.getMonth(), day.getDate() + 1)) {
            if (day.getDay() == 0 && day.getDate() > 1)
                html += '</tr><tr>';
            html += '<td><a href="#" data-day="' + day.getDate() + '">' + day.getDate() + '</a></td>';
        }
        box.innerHTML = html + '</tr></table>';
        box.style.display = 'block';
    }
    box.onclick = function (e) {
        var link = e.target;
        if (link.getAttribute('data-move')) {
            shown = new Date(shown.getFullYear(), shown.getMonth() + parseInt(link.getAttribute('data-move'), 10), 1);
            show();
        } else if (link.getAttribute('data-day')) {
            target.value = formatCalendarDate(new Date(shown.getFullYear(), shown.getMonth(), parseInt(link.getAttribute('data-day'), 10)), format);
            box.style.display = 'none';
        }
        return false;
    };
    show();
}

// Opens the calendar page, which writes the day picked into target (window.opener's calendarTarget).
function popUpModalCalendar(page, target, startDate) {
    window.calendarTarget = target;
    window.open(page + '?StartDate=' + encodeURIComponent(startDate), 'Calendar', 'width=300,height=250');
}
