// Input masks for the time and phone boxes: digits only, the separators added while typing.

// Lets only digits through (onkeypress).
function validateNumKey() {
    var e = window.event;
    var key = e.keyCode || e.which;
    if (key < 48 || key > 57)
        e.preventDefault();
}

// Adds the separator after the first count digits.
function addSeparator(box, count, separator) {
    var key = window.event ? window.event.keyCode : 0;
    if (key == 8 || key == 46)
        return;
    if (box.value.length == count && box.value.indexOf(separator) < 0)
        box.value += separator;
}

function addDashesTime(box) { addSeparator(box, 2, ':'); }

function addDashesPhoneNumber(box) { addSeparator(box, 2, '-'); }

function addDashesCellPhone(box) { addSeparator(box, 3, '-'); }

// A time must be HH:MM, from 00:00 to 23:59 (onblur).
function CheckTime(box) {
    if (box.value == '')
        return;
    var m = /^(\d{1,2}):(\d{2})$/.exec(box.value);
    if (!m || parseInt(m[1], 10) > 23 || parseInt(m[2], 10) > 59) {
        alert('Please enter the time as HH:MM');
        box.value = '';
    }
}

// Lets digits and one decimal point or minus sign through (onkeypress).
function validateNumeric() {
    var e = window.event;
    var key = String.fromCharCode(e.keyCode || e.which);
    if (!/[0-9.\-]/.test(key))
        e.preventDefault();
}

// Adds the slashes of dd/mm/yyyy while typing.
function addDashesDate(box) {
    var key = window.event ? window.event.keyCode : 0;
    if (key != 8 && key != 46 && (box.value.length == 2 || box.value.length == 5))
        box.value += '/';
}

// A date must be dd/mm/yyyy and a real day (onblur).
function CheckDateFormat(box) {
    if (box.value == '')
        return;
    var m = /^(\d{2})\/(\d{2})\/(\d{4})$/.exec(box.value);
    var date = m ? new Date(m[3], m[2] - 1, m[1]) : null;
    if (!date || date.getDate() != m[1] || date.getMonth() != m[2] - 1) {
        alert('Please enter the date as dd/mm/yyyy');
        box.value = '';
    }
}
